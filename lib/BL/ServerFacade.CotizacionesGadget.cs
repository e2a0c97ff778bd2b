using IPoint.Commons.Interfaces;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>The quotes gadget the session company is set to show, or null when it has none.</summary>
        public IGadget GetGadgetCotizaciones()
        {
            string impl = Empresa == null ? null : GetObjectByID<Empresa>(Empresa.ID)?.ImplGadgetCotizaciones;
            return impl == null ? null : GetGadget(impl);
        }
    }
}
