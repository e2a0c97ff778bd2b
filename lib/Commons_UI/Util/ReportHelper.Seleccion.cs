using System.Linq;
using System.Windows;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Util
{
    public static partial class ReportHelper
    {
        public class ReportSelectionData
        {
            public IReporteLayout Layout { get; set; }
        }

        // Asks for one of the stored layouts of the type (the only one is taken without asking); null when cancelled.
        public static ReportSelectionData selectReportPopup(CommonFacade facade, ISessionManager session, TipoReporte tipo, object owner = null)
        {
            var layouts = facade.GetAllReprteLayout(null, tipo);
            if (layouts.Count == 0)
                throw new BusinessException("No hay diseños de reporte del tipo " + tipo, ExceptionType.TYPE_BUSINESS);
            if (layouts.Count == 1) return new ReportSelectionData { Layout = layouts[0] };
            const string label = "Diseño";
            var popup = new MessageInputPopup("Seleccionar diseño de reporte", null, true, true);
            popup.AddComboField(label, null, true, layouts.ToList(), nameof(IReporteLayout.Nombre));
            popup.Owner = (owner as DependencyObject) == null ? null : Window.GetWindow((DependencyObject)owner);
            if (popup.ShowWindowDialog(null) != true) return null;
            return new ReportSelectionData { Layout = (IReporteLayout)popup.GetFieldValue(label) };
        }
    }
}
