using System.Collections.Generic;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>A stock count: bar code and counted quantity.</summary>
    public partial class InventarioDataImportFormat : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => new List<DataImportFormatField>
        {
            new DataImportFormatField("CodigoBarras", "CodigoBarras", true),
            new DataImportFormatField("Cantidad", "CantidadContada", true),
        };

        public override EntitySelectionData CreateRow(IDictionary<string, string> v)
            => new InventarioSKUSelectionData { CodigoBarras = Texto(v, "CodigoBarras"), CantidadContada = (double)Decimal(v, "Cantidad").Value };
    }
}

namespace IPoint.Entities
{
    /// <summary>A line of a stock count file; IDSKUEmpresa is set once its bar code is found.</summary>
    public partial class InventarioSKUSelectionData : EntitySelectionData
    {
        public string CodigoBarras { get; set; }
        public double CantidadContada { get; set; }
        public long IDSKUEmpresa { get; set; }
    }
}
