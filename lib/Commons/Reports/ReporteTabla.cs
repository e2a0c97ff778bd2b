using System.Collections.Generic;

namespace IPoint.Reports
{
    /// <summary>A report printed as one table under a header; its pages are numbered from StartPage (legal books).</summary>
    public abstract class ReporteTabla
    {
        protected ReporteTabla(string titulo, int startPage)
        {
            Titulo = titulo;
            StartPage = startPage;
        }

        public string Titulo { get; }
        public int StartPage { get; }
        public object DataSource { get; set; }
        public abstract string[] Columnas { get; }
        public abstract IEnumerable<string> Encabezado();
        public abstract IEnumerable<object[]> Filas();
    }
}
