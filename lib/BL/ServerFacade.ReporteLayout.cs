using System.Collections.Generic;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>
        /// The report layouts whose name contains the text, of the type given, by name. The program
        /// ships no built-in layouts, so with or without soloDB these are the stored ones.
        /// </summary>
        public new List<IReporteLayout> GetAllReprteLayout(string nombre, TipoReporte? tipo, bool soloDB, QueryHelper qh = null)
            => base.GetAllReprteLayout(nombre, tipo, false, qh);

        public void SaveReporteLayout(ReporteLayout e) => SaveObject(e);
        public void DeleteReporteLayout(ReporteLayout e) => DeleteObject(e);
    }
}
