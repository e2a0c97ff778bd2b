using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Clientes
{
    /// <summary>The CRM calls screen as the main window sees it: it can rerun its search.</summary>
    public abstract class CRMLlamados : CasoUso
    {
        protected CRMLlamados(IIPointApp app) : base(app) { }

        public abstract void ExecuteSearch(WaitCursorHelper wait);
    }
}
