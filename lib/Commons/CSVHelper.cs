using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IPoint.Commons.Utils
{
    public static partial class CSVHelper
    {
        /// <summary>Writes the rows' public properties, one row a line, to folder\fileName.csv; header adds the property names first.</summary>
        public static void WriteCSV<T>(List<T> data, string folder, string fileName, string separator, bool header)
        {
            var props = typeof(T).GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
            var sb = new StringBuilder();
            if (header) sb.AppendLine(string.Join(separator, props.Select(p => p.Name)));
            foreach (var row in data) sb.AppendLine(string.Join(separator, props.Select(p => p.GetValue(row))));
            File.WriteAllText(Path.Combine(folder, fileName + ".csv"), sb.ToString(), Encoding.UTF8);
        }
    }
}
