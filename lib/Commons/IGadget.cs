using System.Collections;
using System.Collections.Generic;

namespace IPoint.Commons.Interfaces
{
    /// <summary>A gadget of the home pages: a class of the program, stored in GadgetUsuario.ImplGadget by its GadgetID.</summary>
    public interface IGadget
    {
        string GadgetID { get; }
        string GadgetName { get; }
        byte[] PreviewImage { get; }
        Hashtable DefaultSettings { get; }
        /// <summary>Permission functions the user needs, all of them; null for none.</summary>
        List<string> RequiredPermissions { get; }
        bool AllowRefresh { get; }
        bool HasGadgetSettings { get; }
        bool CanResize { get; }
        void CreateFacade();
        string GetSettingsAsString();
    }
}
