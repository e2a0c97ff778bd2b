/*
 * Data-import messages for an invalid file and for a missing format choice, plus the name of the
 * data-file type, all looked up by property name.
 */
namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string DataImport_InvalidFile => Get(nameof(DataImport_InvalidFile));
        public static string ImportFile_DataImportFormatNotSelected => Get(nameof(ImportFile_DataImportFormatNotSelected));
        public static string ArchivosDeDatos => Get(nameof(ArchivosDeDatos));
    }
}
