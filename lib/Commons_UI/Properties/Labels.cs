/*
 * Holds the single ResourceManager over the embedded Labels resources and the private Get that
 * every property in every part of the class calls with nameof of its own name. Nothing is cached
 * here: each property access asks the resource manager again, so the text follows the current UI
 * culture at that moment. A key that is missing from the resources makes GetString return null,
 * not throw.
 */
using System.Resources;

namespace IPoint.Commons.UI.Properties
{
    /// <summary>Texts of the framework's screens (Labels.resx).</summary>
    public static partial class Labels
    {
        /// <summary>
        /// The base name must equal the namespace-qualified name of the embedded resource in this
        /// assembly. If no resource set is found under it, lookups throw
        /// MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("IPoint.Commons.UI.Properties.Labels", typeof(Labels).Assembly);
        /// <summary>
        /// Private, so only the Labels parts call it. Passing nameof keeps the key and the property
        /// name identical, so the key must exist with exactly that spelling.
        /// </summary>
        static string Get(string key) => ResourceManager.GetString(key);
        public static string ApplicationHelper_LowResolution => Get(nameof(ApplicationHelper_LowResolution));
        public static string Mto_ValidationErrors => Get(nameof(Mto_ValidationErrors));
        /// <summary>
        /// Titles and button captions shared by the framework's message boxes.
        /// </summary>
        public static string Message_ErrorTitle => Get(nameof(Message_ErrorTitle));
        public static string Message_WarningTitle => Get(nameof(Message_WarningTitle));
        public static string Message_InformationTitle => Get(nameof(Message_InformationTitle));
        public static string Message_ConfirmationTitle => Get(nameof(Message_ConfirmationTitle));
        public static string Message_Yes => Get(nameof(Message_Yes));
        public static string Message_No => Get(nameof(Message_No));
        public static string Message_Cancel => Get(nameof(Message_Cancel));
        public static string Message_ConfirmDelete => Get(nameof(Message_ConfirmDelete));
        /// <summary>
        /// Generic captions for search, accept, cancel, code, name and the no-selection message of
        /// selection screens.
        /// </summary>
        public static string Selection_Search => Get(nameof(Selection_Search));
        public static string Selection_Accept => Get(nameof(Selection_Accept));
        public static string Selection_Cancel => Get(nameof(Selection_Cancel));
        public static string Selection_Codigo => Get(nameof(Selection_Codigo));
        public static string Selection_Nombre => Get(nameof(Selection_Nombre));
        public static string Selection_NoneSelected => Get(nameof(Selection_NoneSelected));
        public static string CreateCopy_ItemName => Get(nameof(CreateCopy_ItemName));
        public static string MtoReglasComisionesPopup_SaveNoCompila => Get(nameof(MtoReglasComisionesPopup_SaveNoCompila));
        public static string DireccionPopup_Title => Get(nameof(DireccionPopup_Title));
        public static string MtoImagenes_Title => Get(nameof(MtoImagenes_Title));
        public static string MtoImagenes_Cargar => Get(nameof(MtoImagenes_Cargar));
        public static string MtoImagenes_Seleccionar => Get(nameof(MtoImagenes_Seleccionar));
        public static string MtoImagenes_Filtro => Get(nameof(MtoImagenes_Filtro));
        public static string EntitySelectionEdit_NotFound => Get(nameof(EntitySelectionEdit_NotFound));
    }
}
