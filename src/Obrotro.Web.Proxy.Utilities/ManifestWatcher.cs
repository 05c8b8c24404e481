// The suite's own watcher of the web front end's folder (Obrotro.Web.Proxy.Utilities, which no part
// holds): tells the manifest that a client file changed.
namespace Obrotro.Web.Proxy.Utilities
{
    using System;
    using System.IO;

    public class ManifestWatcher : IDisposable
    {
        private FileSystemWatcher watcher;

        public event EventHandler Changed;

        /// <summary>Watches the folder and everything under it; a later call watches another folder instead.</summary>
        public void Watch(string folder)
        {
            this.Dispose();
            this.watcher = new FileSystemWatcher(folder) { IncludeSubdirectories = true };
            FileSystemEventHandler onChange = (sender, e) => this.Changed?.Invoke(this, EventArgs.Empty);
            this.watcher.Changed += onChange;
            this.watcher.Created += onChange;
            this.watcher.Deleted += onChange;
            this.watcher.Renamed += (sender, e) => onChange(sender, e);
            this.watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            if (this.watcher != null)
            {
                this.watcher.Dispose();
                this.watcher = null;
            }
        }
    }
}
