using System.Collections.Generic;
using IPoint.Entities;

namespace BeldeVik.Misc
{
    public partial class MtoDataImportFormat
    {
        /// <summary>The field-to-property mappings of the format's type.</summary>
        public static Dictionary<string, string> GetDataMappingsForPreview(DataImportFormat format)
            => GetDataMappingsForPreview(format.GetImportData(null));
    }
}
