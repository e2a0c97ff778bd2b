using System.Windows.Controls;
using IPoint.Commons.Interfaces;
using IPoint.Gadgets;

namespace IPoint.Commons.UI.Util
{
    /// <summary>Hosting a gadget outside a user's gadget page (no GadgetUsuario).</summary>
    public static class GadgetHostExtensions
    {
        public static UserControl CreateGadget(this IGadget gadget, string settings, Panel container)
            => gadget.CreateGadget(settings, container, null);
    }
}
