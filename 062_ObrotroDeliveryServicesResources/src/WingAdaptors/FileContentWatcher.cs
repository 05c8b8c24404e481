using System;
using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Holds a file's parsed content, read again when the file has changed; the file is checked at
    /// most once per update period. The value is the default when the file is missing or unreadable.
    /// </summary>
    internal class FileContentWatcher<T> where T : class
    {
        private readonly string path;
        private readonly Func<byte[], T> parse;
        private readonly TimeSpan updatePeriod;
        private readonly object sync = new object();
        private DateTime nextCheck = DateTime.MinValue;
        private DateTime lastWriteTime = DateTime.MinValue;
        private T value;

        public FileContentWatcher(string path, Func<byte[], T> parse, TimeSpan updatePeriod)
        {
            this.path = path;
            this.parse = parse;
            this.updatePeriod = updatePeriod;
        }

        public T Value
        {
            get
            {
                lock (sync)
                {
                    var now = DateTime.UtcNow;
                    if (now >= nextCheck)
                    {
                        nextCheck = now + updatePeriod;
                        Refresh();
                    }

                    return value;
                }
            }
        }

        private void Refresh()
        {
            try
            {
                var file = new FileInfo(path);
                if (!file.Exists)
                {
                    value = null;
                    lastWriteTime = DateTime.MinValue;
                    return;
                }

                if (value == null || file.LastWriteTimeUtc != lastWriteTime)
                {
                    lastWriteTime = file.LastWriteTimeUtc;
                    value = parse(File.ReadAllBytes(path));
                }
            }
            catch (IOException)
            {
                value = null;
            }
            catch (UnauthorizedAccessException)
            {
                value = null;
            }
        }
    }
}
