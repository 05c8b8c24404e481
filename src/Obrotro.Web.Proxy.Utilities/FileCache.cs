// The suite's own page cache of the web front end (Obrotro.Web.Proxy.Utilities, which no part holds): the
// client page read once from the application folder, with and without the application-cache manifest.
namespace Obrotro.Web.Proxy.Utilities
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Text.RegularExpressions;

    public class RfWebFileInfo
    {
        public DateTime LastWriteTimeUtc { get; set; }

        public string PageHash { get; set; }

        public string PageContent { get; set; }

        public string PageContentWithManifest { get; set; }
    }

    public class FileCache
    {
        private readonly string appPath;
        private readonly ConcurrentDictionary<string, RfWebFileInfo> files = new ConcurrentDictionary<string, RfWebFileInfo>(StringComparer.OrdinalIgnoreCase);

        public FileCache(string appPath)
        {
            this.appPath = appPath;
        }

        /// <summary>The page at the path (relative to the application folder), read again once the file changes.</summary>
        public RfWebFileInfo GetFileInfo(string path)
        {
            string fullPath = Path.Combine(this.appPath, path);
            DateTime written = File.GetLastWriteTimeUtc(fullPath);
            RfWebFileInfo info;
            if (this.files.TryGetValue(fullPath, out info) && info.LastWriteTimeUtc == written)
            {
                return info;
            }

            string content = File.ReadAllText(fullPath);
            info = new RfWebFileInfo
            {
                LastWriteTimeUtc = written,
                PageHash = Manifest.GetHashFromString(content),
                PageContent = content,
                PageContentWithManifest = new Regex("<html", RegexOptions.IgnoreCase).Replace(content, "<html manifest=\"" + Manifest.FileName + "\"", 1)
            };
            this.files[fullPath] = info;
            return info;
        }
    }
}
