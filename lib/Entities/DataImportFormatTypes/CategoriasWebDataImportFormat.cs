using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>Web categories of a product: product code, web, its row values and categories 1-10.</summary>
    public partial class CategoriasWebProductoImportType : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => CategoriasWebFields.Campos("CodigoInterno", "NombreProducto", "PrioridadHome", "PrioridadCategoria", "CodeECommerce");

        public override EntitySelectionData CreateRow(IDictionary<string, string> v)
        {
            var r = new CategoriaWebProductoDTO
            {
                CodigoInterno = Texto(v, "CodigoInterno"), Web = Texto(v, "Web"), Habilitado = CategoriasWebFields.SiNo(Texto(v, "Habilitado")),
                NombreProducto = Texto(v, "NombreProducto"), PrioridadHome = Entero(v, "PrioridadHome"), PrioridadCategoria = Entero(v, "PrioridadCategoria"),
                StockSeguridad = Entero(v, "StockSeguridad"), CodeECommerce = Texto(v, "CodeECommerce")
            };
            for (int i = 0; i < 10; i++) r.Categorias[i] = Texto(v, "Categoria" + (i + 1));
            return r;
        }

        internal static int? Entero(IDictionary<string, string> v, string campo)
        {
            var d = Decimal(v, campo);
            if (d.HasValue && d != Math.Truncate(d.Value)) throw new FormatException(campo + ": \"" + d + "\" no es un entero");
            return (int?)d;
        }
    }

    /// <summary>Web categories of a SKU: bar code, web, its row values and categories 1-10.</summary>
    public partial class CategoriasWebSKUImportType : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => CategoriasWebFields.Campos("CodigoBarras", "NombreSKU", "Prioridad1", "Prioridad2", "CodeECommerceVariante");

        public override EntitySelectionData CreateRow(IDictionary<string, string> v)
        {
            var r = new CategoriaWebSKUDTO
            {
                CodigoBarras = Texto(v, "CodigoBarras"), Web = Texto(v, "Web"), Habilitado = CategoriasWebFields.SiNo(Texto(v, "Habilitado")),
                NombreSKU = Texto(v, "NombreSKU"), Prioridad1 = CategoriasWebProductoImportType.Entero(v, "Prioridad1"),
                Prioridad2 = CategoriasWebProductoImportType.Entero(v, "Prioridad2"), StockSeguridad = CategoriasWebProductoImportType.Entero(v, "StockSeguridad"),
                CodeECommerceVariante = Texto(v, "CodeECommerceVariante")
            };
            for (int i = 0; i < 10; i++) r.Categorias[i] = Texto(v, "Categoria" + (i + 1));
            return r;
        }
    }

    static class CategoriasWebFields
    {
        // code, Web (required), Habilitado, name, two priorities, StockSeguridad, e-commerce code, Categoria1..10
        // (kept in the row's Categorias: the preview reads them as unbound columns "UNBOUND_CAT_WEB_n")
        public static List<DataImportFormatField> Campos(string codigo, string nombre, string prio1, string prio2, string codeECommerce)
            => new[] { codigo, "Web", "Habilitado", nombre, prio1, prio2, "StockSeguridad", codeECommerce }.Select(x => new DataImportFormatField(x, x, x == codigo || x == "Web"))
                .Concat(Enumerable.Range(1, 10).Select(i => new DataImportFormatField("Categoria" + i, "UNBOUND_CAT_WEB_" + i, false))).ToList();

        /// <summary>SI/NO (also S/N, true/false, 1/0) in any case; empty gives null.</summary>
        public static bool? SiNo(string s)
        {
            if (s == null) return null;
            switch (s.ToUpperInvariant())
            {
                case "SI": case "SÍ": case "S": case "TRUE": case "1": return true;
                case "NO": case "N": case "FALSE": case "0": return false;
            }
            throw new FormatException("Habilitado: \"" + s + "\" no es SI o NO");
        }
    }
}

namespace IPoint.Entities
{
    /// <summary>One product's values for a web, read from a data file; empty cells are null.</summary>
    public partial class CategoriaWebProductoDTO : EntitySelectionData
    {
        public string CodigoInterno { get; set; }
        public string Web { get; set; }
        public bool? Habilitado { get; set; }
        public string NombreProducto { get; set; }
        public int? PrioridadHome { get; set; }
        public int? PrioridadCategoria { get; set; }
        public int? StockSeguridad { get; set; }
        public string CodeECommerce { get; set; }
        /// <summary>Values of web categories 1 to 10.</summary>
        public string[] Categorias { get; } = new string[10];
    }

    /// <summary>One SKU's values for a web, read from a data file; empty cells are null.</summary>
    public partial class CategoriaWebSKUDTO : EntitySelectionData
    {
        public string CodigoBarras { get; set; }
        public string Web { get; set; }
        public bool? Habilitado { get; set; }
        public string NombreSKU { get; set; }
        public int? Prioridad1 { get; set; }
        public int? Prioridad2 { get; set; }
        public int? StockSeguridad { get; set; }
        public string CodeECommerceVariante { get; set; }
        public string[] Categorias { get; } = new string[10];
    }
}
