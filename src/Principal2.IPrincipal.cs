/*
 * Gives the Principal2 window an IPrincipal entry point that passes a failed use case on to the
 * base window, and a helper that drops one gadget menu link.
 */
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik
{
    /// <summary>
    /// Interaction logic for Principal2.xaml
    /// </summary>
    public partial class Principal2 : PrincipalBase, IPrincipal, IPrincipalUtil
    {
        /// <summary>
        /// Explicit implementation, so it can only be called through an IPrincipal reference.
        /// </summary>
        void IPrincipal.CloseCasoUsoOnError(ICasoUso casoUso)
        {
            base.CloseCasoUsoOnError(casoUso);
        }

        private void RemoveGadgetLink(DevExpress.Xpf.Bars.BarButtonItemLink x)
        {
            Menu_Gadgets.ItemLinks.Remove(x);
        }
    }
}
