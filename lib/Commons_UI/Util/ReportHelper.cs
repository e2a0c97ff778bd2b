using DevExpress.XtraReports.UI;
using IPoint.Commons.Interfaces;

namespace IPoint.Commons.UI.Util
{
    public static partial class ReportHelper
    {
        /// <summary>The report of a stored layout; null without a layout.</summary>
        public static XtraReport GetXtraReport(IReporteLayout layout) => layout == null ? null : new XtraReport { Name = layout.Nombre };
    }
}
