using System;
using System.Linq;
using DevExpress.Xpf.Editors;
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
        public class SelectReportSelectionData
        {
            public IReporteLayout Layout { get; set; }
            public string NombreReporte => Layout?.Nombre;
            public int CantidadCopias { get; set; } = 1;
        }

        // Asks for one of the stored layouts of the type (the only one is taken without asking); null when cancelled.
        public static SelectReportSelectionData selectReportPopup(CommonFacade facade, ISessionManager session, TipoReporte tipo, object owner = null)
            => selectReportPopup(facade, session, tipo, true, false, true, owner);

        // tomarUnico: a single layout is taken without asking; pedirCopias: the number of copies is asked too;
        // obligatorio: a layout must be chosen to accept. Null when cancelled.
        public static SelectReportSelectionData selectReportPopup(CommonFacade facade, ISessionManager session, TipoReporte tipo,
            bool tomarUnico, bool pedirCopias, bool obligatorio, object owner)
        {
            var layouts = facade.GetAllReprteLayout(null, tipo);
            if (layouts.Count == 0)
                throw new BusinessException("No hay diseños de reporte del tipo " + tipo, ExceptionType.TYPE_BUSINESS);
            if (tomarUnico && layouts.Count == 1) return new SelectReportSelectionData { Layout = layouts[0] };
            const string label = "Diseño", copias = "Copias";
            var popup = new MessageInputPopup("Seleccionar diseño de reporte", null, true, true);
            popup.AddComboField(label, null, obligatorio, layouts.ToList(), nameof(IReporteLayout.Nombre));
            if (pedirCopias) popup.AddTextField(copias, null, true, MaskType.Numeric, "n0", 1m);
            popup.Owner = (owner as DependencyObject) == null ? null : Window.GetWindow((DependencyObject)owner);
            if (popup.ShowWindowDialog(null) != true || popup.GetFieldValue(label) == null) return null;
            return new SelectReportSelectionData
            {
                Layout = (IReporteLayout)popup.GetFieldValue(label),
                CantidadCopias = pedirCopias ? Math.Max(1, Convert.ToInt32(popup.GetFieldValue(copias))) : 1
            };
        }
    }
}
