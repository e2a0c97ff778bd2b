using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IPoint.Commons.Interfaces;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>A new instance of the gadget class of this implementation name (GadgetID), or null when the program has none.</summary>
        public IGadget GetGadget(string implGadget)
        {
            Type t = GadgetTypes().FirstOrDefault(x => x.FullName == implGadget || x.Name == implGadget);
            return t == null ? null : (IGadget)Activator.CreateInstance(t);
        }

        /// <summary>One instance of each gadget class of the program.</summary>
        public List<IGadget> GetAllAvailableGadgets()
            => GadgetTypes().Select(t => (IGadget)Activator.CreateInstance(t)).OrderBy(x => x.GadgetName).ToList();

        static IEnumerable<Type> GadgetTypes()
            => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(LoadableTypes)
                .Where(IsGadget);

        static bool IsGadget(Type t)
        {
            try { return t.IsClass && !t.IsAbstract && typeof(IGadget).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null; }
            catch (Exception) { return false; } // a type whose base can't be loaded here
        }

        static IEnumerable<Type> LoadableTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            catch (Exception) { return Enumerable.Empty<Type>(); }
        }
    }
}
