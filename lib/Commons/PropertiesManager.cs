/*
 * Stores per-user machine settings as "key=value" lines in a text file. Every read parses the
 * whole file again, and every save reads the file, changes one key and rewrites the file in full.
 * Both paths run under one static lock, so calls within this process never interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IPoint.Commons.Utils
{
    /// <summary>
    /// Settings of this machine: one "key=value" line each in BeldeVik/settings.txt under the
    /// user's application data folder. The connection string is the property "ConnectionString".
    /// </summary>
    public static class PropertiesManager
    {
        /// <summary>
        /// The lock serializes access within this process only; other processes writing the same
        /// file are not covered.
        /// </summary>
        static readonly object _lock = new object();

        /// <summary>
        /// Recomputed on each access from the current user's application data folder.
        /// </summary>
        public static string SettingsFile
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BeldeVik", "settings.txt");

        public static string GetConnectionString() => GetApplicationProperty("ConnectionString");

        /// <summary>
        /// Returns null both when the file does not exist and when the key is absent.
        /// </summary>
        public static string GetApplicationProperty(string key)
        {
            lock (_lock)
                return Read().TryGetValue(key, out var v) ? v : null;
        }

        /// <summary>
        /// Saving a null value drops that key from the rewritten file.
        /// </summary>
        public static void SaveApplicationProperty(string key, string value)
        {
            lock (_lock)
            {
                var props = Read();
                props[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                // Lines with a null value are skipped. CR characters are removed and LF characters
                // become spaces so that each value stays on one line; "a\r\nb" is written as "a
                // b".
                File.WriteAllLines(SettingsFile, props.Where(p => p.Value != null)
                    .Select(p => p.Key + "=" + p.Value.Replace("\r", "").Replace("\n", " ")));
            }
        }

        /// <summary>
        /// When duplicate keys appear, the later line wins. Lines without '=' are skipped.
        /// </summary>
        static Dictionary<string, string> Read()
        {
            var props = new Dictionary<string, string>();
            if (File.Exists(SettingsFile))
                foreach (var line in File.ReadAllLines(SettingsFile))
                {
                    // The split happens at the first '=', so "x=a=b" gives key "x" and value
                    // "a=b". A line that starts with '=' (i is 0) is skipped.
                    int i = line.IndexOf('=');
                    if (i > 0) props[line.Substring(0, i)] = line.Substring(i + 1);
                }
            return props;
        }
    }
}
