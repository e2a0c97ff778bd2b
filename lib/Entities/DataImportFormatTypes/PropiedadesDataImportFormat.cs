/*
 * Maps one row of a product property import into a PropiedadProductoEdit. GetFields declares three
 * columns, with only the code required. CreateRow reads each value back by the first name of its
 * field, and the second names match the target properties, so renaming a field means changing both
 * places.
 */
using System.Collections.Generic;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>Property values: product (or SKU) code, optional property name, value.</summary>
    public partial class PropiedadesDataImportFormat : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => new List<DataImportFormatField>
        {
            new DataImportFormatField("Codigo", "CodigoProducto", true),
            new DataImportFormatField("NombrePropiedad", "Nombre_Propiedad", false),
            new DataImportFormatField("ValorPropiedad", "Valor_Propiedad", false),
        };

        public override EntitySelectionData CreateRow(IDictionary<string, string> v) => new PropiedadProductoEdit
        {
            CodigoProducto = Texto(v, "Codigo"), Nombre_Propiedad = Texto(v, "NombrePropiedad"), Valor_Propiedad = Texto(v, "ValorPropiedad")
        };
    }
}
