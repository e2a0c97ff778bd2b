// Stand-in for the Squirrel updater: reads a release feed's RELEASES file and downloads the newest package.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Squirrel
{
    public class SemanticVersion
    {
        public SemanticVersion(Version version) { Version = version; }
        public Version Version { get; }
        public override string ToString() => Version.ToString();
    }

    /// <summary>One line of a RELEASES file: "SHA1 FileName Size".</summary>
    public class ReleaseEntry
    {
        public string SHA1 { get; private set; }
        public string Filename { get; private set; }
        public long Filesize { get; private set; }
        public SemanticVersion Version { get; private set; }

        public static ReleaseEntry ParseReleaseEntry(string line)
        {
            var m = Regex.Match(line.Trim(), @"^([0-9a-fA-F]{40})\s+(\S+)\s+(\d+)$");
            var v = m.Success ? Regex.Match(m.Groups[2].Value, @"-(\d+(\.\d+){1,3})(-full|-delta)?\.nupkg$", RegexOptions.IgnoreCase) : Match.Empty;
            if (!v.Success) throw new FormatException("Entrada de RELEASES inválida: " + line);
            return new ReleaseEntry { SHA1 = m.Groups[1].Value, Filename = m.Groups[2].Value, Filesize = long.Parse(m.Groups[3].Value), Version = new SemanticVersion(new Version(v.Groups[1].Value)) };
        }
    }

    public class UpdateInfo
    {
        public ReleaseEntry FutureReleaseEntry { get; set; }
    }

    public class UpdateManager : IDisposable
    {
        readonly string _feed;
        // One client for every manager: a manager disposed after a download still checks again.
        static readonly HttpClient _http = new HttpClient();

        public UpdateManager(string feedUrl) { _feed = feedUrl.TrimEnd('/'); }

        /// <summary>A manager over a repository's latest release downloads.</summary>
        public static Task<UpdateManager> GitHubUpdateManager(string repoUrl)
            => Task.FromResult(new UpdateManager(repoUrl.TrimEnd('/') + "/releases/latest/download"));

        public string PackagesFolder
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BeldeVik", "packages");

        /// <summary>
        /// Always returns the newest listed entry, with no comparison to an installed version,
        /// unlike Squirrel, whose check measures the feed against the local release.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdate()
        {
            string releases = await _http.GetStringAsync(_feed + "/RELEASES").ConfigureAwait(false);
            var entries = releases.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(ReleaseEntry.ParseReleaseEntry);
            // Of a version listed as a delta and a full package, the full one.
            return new UpdateInfo { FutureReleaseEntry = entries.OrderByDescending(x => x.Version.Version)
                .ThenBy(x => x.Filename.EndsWith("-delta.nupkg", StringComparison.OrdinalIgnoreCase)).FirstOrDefault() };
        }

        public async Task<ReleaseEntry> DownloadRelease(ReleaseEntry entry, Action<int> progress)
        {
            Directory.CreateDirectory(PackagesFolder);
            using (var response = await _http.GetAsync(_feed + "/" + entry.Filename, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            using (var input = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync().ConfigureAwait(false))
            using (var output = File.Create(Path.Combine(PackagesFolder, entry.Filename)))
            {
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    progress?.Invoke(entry.Filesize > 0 ? (int)Math.Min(99, done * 100 / entry.Filesize) : 0);
                }
            }
            return entry;
        }

        public void Dispose() { }
    }

    public static class EasyModeMixin
    {
        /// <summary>Downloads the newest release, if any, reporting progress in percent.</summary>
        public static async Task<ReleaseEntry> UpdateApp(this UpdateManager manager, Action<int> progress = null)
        {
            // Only downloads, unlike Squirrel's UpdateApp, which also applies the downloaded
            // release to the installed app.
            var info = await manager.CheckForUpdate().ConfigureAwait(false);
            return info.FutureReleaseEntry == null ? null : await manager.DownloadRelease(info.FutureReleaseEntry, progress).ConfigureAwait(false);
        }
    }
}
