/*
 * Creates the ResourceManager instances for Messages and EntitiesFields, plus the Get helper that
 * the other Messages parts call. Every text property passes its own name as the key to
 * ResourceManager.GetString. That call picks the current UI culture's text and returns null when
 * no entry for the key exists.
 */
using System.Resources;

namespace IPoint.Commons.Properties
{
    /// <summary>Texts of Messages.resx.</summary>
    public static partial class Messages
    {
        /// <summary>
        /// Created once when the class is initialized. The base name must equal the embedded
        /// resource name in this assembly; otherwise GetString throws
        /// MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("IPoint.Commons.Properties.Messages", typeof(Messages).Assembly);
        /// <summary>
        /// This helper adds no fallback, so a missing key comes back as null.
        /// </summary>
        static string Get(string key) => ResourceManager.GetString(key);
        public static string Validation_Empty => Get(nameof(Validation_Empty));
        public static string Confimation_SaveBeforeExit => Get(nameof(Confimation_SaveBeforeExit));
        public static string Confimation_ExitWithoutSave => Get(nameof(Confimation_ExitWithoutSave));
        public static string Login_UsuarioInvalido => Get(nameof(Login_UsuarioInvalido));
        public static string Delete_EnUso => Get(nameof(Delete_EnUso));
    }

    /// <summary>Display names of entities and fields (EntitiesFields.resx).</summary>
    public static partial class EntitiesFields
    {
        /// <summary>
        /// Uses its own base name, so its keys are separate from those of Messages.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("IPoint.Commons.Properties.EntitiesFields", typeof(EntitiesFields).Assembly);
        public static string Entity_Empresa => ResourceManager.GetString(nameof(Entity_Empresa));
    }
}
