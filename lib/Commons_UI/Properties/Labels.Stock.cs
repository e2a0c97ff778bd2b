namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string ImportFile_NoFormatsDefinedOfType => Get(nameof(ImportFile_NoFormatsDefinedOfType));
        public static string ImportData_ImportFormat_Title => Get(nameof(ImportData_ImportFormat_Title));
        public static string ImportData_ImportFormat_Label => Get(nameof(ImportData_ImportFormat_Label));
        public static string Validation_Requerido => Get(nameof(Validation_Requerido));
    }
}
