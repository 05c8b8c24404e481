// The suite's own application-cache manifest of the web front end (Obrotro.Web.Proxy.Utilities, which no
// part holds): the manifest file of the application folder, versioned by the files it lists.
namespace Obrotro.Web.Proxy.Utilities
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class Manifest
    {
        /// <summary>The manifest file in the application folder.</summary>
        public const string FileName = "receiver.appcache";

        /// <summary>The cloud customer's style sheet (the CustomStyle route), cached for hosted customers.</summary>
        public const string CloudStylePath = "custom/style.css";

        private readonly object sync = new object();
        private readonly string appPath;
        private readonly ICloudCustomer cloudCustomer;
        private string text;
        private string eTag;

        public Manifest(string appPath, ManifestWatcher watcher, ICloudCustomer cloudCustomer)
        {
            this.appPath = appPath;
            this.cloudCustomer = cloudCustomer;

            if (watcher != null)
            {
                // A change in the folder makes the next request read the manifest and its files again.
                watcher.Changed += (sender, e) => { lock (this.sync) { this.text = null; } };
                watcher.Watch(appPath);
            }
        }

        /// <summary>A hash of the manifest and of the versions of the local files it lists.</summary>
        public string ETag
        {
            get
            {
                lock (this.sync)
                {
                    this.Load();
                    return this.eTag;
                }
            }
        }

        public static string GetHashFromString(string value)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public override string ToString()
        {
            return this.ToString(null);
        }

        /// <summary>The manifest, ending with a comment of the given tag (by default its own), so a new tag changes it.</summary>
        public string ToString(string tag)
        {
            lock (this.sync)
            {
                this.Load();
                return this.text + "# " + (tag ?? this.eTag) + "\n";
            }
        }

        private void Load()
        {
            if (this.text != null)
            {
                return;
            }

            string content = File.ReadAllText(Path.Combine(this.appPath, FileName));
            if (!content.EndsWith("\n", StringComparison.Ordinal))
            {
                content += "\n";
            }

            if (this.cloudCustomer != null)
            {
                content += "CACHE:\n" + CloudStylePath + "\n";
            }

            var versions = new StringBuilder(content);
            foreach (string rawLine in content.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal) || line.EndsWith(":", StringComparison.Ordinal)
                    || line.Contains("*") || line.Contains("://") || line.StartsWith("/", StringComparison.Ordinal))
                {
                    continue;
                }

                var file = new FileInfo(Path.Combine(this.appPath, line.Split(' ')[0].Split('?')[0]));
                if (file.Exists)
                {
                    versions.Append(line).Append('|').Append(file.LastWriteTimeUtc.Ticks).Append('|').Append(file.Length).Append('\n');
                }
            }

            this.eTag = GetHashFromString(versions.ToString());
            this.text = content;
        }
    }
}
