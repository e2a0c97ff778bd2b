/*
 * Describes the daily plan import file and turns each line into an ImportPlanDiarioSelectionData.
 * GetFields lists date, branch code, amount and quantity. It then adds CantidadCategoriasPlan
 * category columns, CategoriaPlan1 onward, bound to VAL_CAT_PLAN_1 onward. CreateRow reads the
 * same names from the line's dictionary of column name to text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>The daily sales plan: date, branch, amount and quantity per plan category value.</summary>
    public partial class PlanDiarioDataImportFormat : DataImportFormatType
    {
        /// <summary>
        /// Only GetFields uses this constant. CreateRow and ImportPlanDiarioSelectionData each name
        /// five columns, so changing the constant means changing both.
        /// </summary>
        public const int CantidadCategoriasPlan = 5;

        public PlanDiarioDataImportFormat(List<CategoriaProducto> categorias) { }

        public override List<DataImportFormatField> GetFields()
        {
            var campos = new List<DataImportFormatField>
            {
                new DataImportFormatField("Fecha", "Fecha", true),
                new DataImportFormatField("CodigoSucursal", "CodigoSucursal", true),
                new DataImportFormatField("Importe", "Importe", true),
                new DataImportFormatField("Cantidad", "Cantidad", false),
            };
            // With the constant at 5, Range yields 1 to 5, adding CategoriaPlan1 bound to
            // VAL_CAT_PLAN_1 through CategoriaPlan5 bound to VAL_CAT_PLAN_5.
            campos.AddRange(Enumerable.Range(1, CantidadCategoriasPlan)
                .Select(i => new DataImportFormatField("CategoriaPlan" + i, "VAL_CAT_PLAN_" + i, false)));
            return campos;
        }

        /// <summary>
        /// Fecha and Importe are read with .Value, so a line for which either helper returns null
        /// throws InvalidOperationException. Cantidad falls back to 0.
        /// </summary>
        public override EntitySelectionData CreateRow(IDictionary<string, string> v) => new ImportPlanDiarioSelectionData
        {
            Fecha = Fecha(v, "Fecha").Value,
            CodigoSucursal = Texto(v, "CodigoSucursal"),
            Importe = Decimal(v, "Importe").Value,
            Cantidad = Decimal(v, "Cantidad") ?? 0,
            VAL_CAT_PLAN_1 = Texto(v, "CategoriaPlan1"),
            VAL_CAT_PLAN_2 = Texto(v, "CategoriaPlan2"),
            VAL_CAT_PLAN_3 = Texto(v, "CategoriaPlan3"),
            VAL_CAT_PLAN_4 = Texto(v, "CategoriaPlan4"),
            VAL_CAT_PLAN_5 = Texto(v, "CategoriaPlan5"),
        };
    }
}

namespace IPoint.Entities
{
    /// <summary>A line of the daily sales plan file.</summary>
    public partial class ImportPlanDiarioSelectionData : EntitySelectionData
    {
        /// <summary>
        /// Fecha and Importe are non-nullable, matching the .Value reads in CreateRow.
        /// </summary>
        public DateTime Fecha { get; set; }
        public string CodigoSucursal { get; set; }
        public decimal Importe { get; set; }
        public decimal Cantidad { get; set; }
        public string VAL_CAT_PLAN_1 { get; set; }
        public string VAL_CAT_PLAN_2 { get; set; }
        public string VAL_CAT_PLAN_3 { get; set; }
        public string VAL_CAT_PLAN_4 { get; set; }
        public string VAL_CAT_PLAN_5 { get; set; }
    }
}
