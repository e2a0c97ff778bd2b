using System;
using System.Collections.Generic;
using System.Globalization;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>A field a format may place in a column; Mapeo is the row property it fills.</summary>
    public partial class DataImportFormatField
    {
        public DataImportFormatField(string nombre, string mapeo, bool requerido)
        {
            Nombre = nombre;
            Mapeo = mapeo;
            Requerido = requerido;
        }

        public string Nombre { get; set; }
        public string Mapeo { get; set; }
        public bool Requerido { get; set; }
        public override string ToString() => Nombre;
    }

    /// <summary>The fields of one kind of import and how the values of a line become a row.</summary>
    public abstract partial class DataImportFormatType
    {
        public abstract List<DataImportFormatField> GetFields();

        /// <summary>The row for one line; valores holds the line's text by field name. Throws FormatException on a bad value.</summary>
        public abstract EntitySelectionData CreateRow(IDictionary<string, string> valores);

        protected static string Texto(IDictionary<string, string> v, string campo)
            => v.TryGetValue(campo, out var s) && !string.IsNullOrWhiteSpace(s) ? s.Trim() : null;

        protected static decimal? Decimal(IDictionary<string, string> v, string campo)
        {
            var s = Texto(v, campo);
            if (s == null) return null;
            if (decimal.TryParse(s.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d)) return d;
            throw new FormatException(campo + ": \"" + s + "\" no es un número");
        }

        static readonly string[] FormatosFecha = { "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd", "dd-MM-yyyy", "yyyyMMdd" };

        protected static DateTime? Fecha(IDictionary<string, string> v, string campo)
        {
            var s = Texto(v, campo);
            if (s == null) return null;
            if (DateTime.TryParseExact(s, FormatosFecha, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
            throw new FormatException(campo + ": \"" + s + "\" no es una fecha");
        }
    }
}
