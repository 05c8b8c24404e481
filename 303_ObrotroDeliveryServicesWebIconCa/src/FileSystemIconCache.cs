/*
 * Serves icons from three tiers: an in-memory dictionary keyed by id and size, then, when a
 * persistent path is set, one binary file per id and size, and finally a PNG download through
 * ResourcesClient. Icons read from disk or downloaded are added to the dictionary under cacheLock.
 * Downloaded icons are then written to disk, and a write failure is handed back through an out
 * parameter instead of being thrown. Initialize must run before GetIcon so that ResourcesClient is
 * set. The layout written by WriteIconToFile must match what GetIconFromFileSystem reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Obrotro.DeliveryServicesClients.Resources;

namespace Obrotro.DeliveryServices.Web.IconCache
{
    /// <summary>
    ///     Implements <see cref="IIconCache"/> for the File System
    /// </summary>
    public class FileSystemIconCache : IIconCache
    {
        /// <summary>
        /// Relative folder that Initialize appends to the physical application path; the trailing
        /// backslash lets FileNameFormat append the file name directly.
        /// </summary>
        private const string NORSAVAN_WEB_PROXY_IMAGE_CACHE = @"App_Data\CtxsWebProxyIconCache\";
        /// <summary>
        /// Placeholders are cache folder, id and size, so folder "X\" with id "app1" and size 32
        /// gives "X\app1_32.dat".
        /// </summary>
        private const string FILE_NAME_FORMATTER = "{0}{1}_{2}.dat";
        /// <summary>
        /// First Int32 of every cache file; GetIconFromFileSystem rejects files that do not start
        /// with it.
        /// </summary>
        private const int FILE_FORMAT_MARKER = 0x49434F31;
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        /// <summary>
        /// This cache should only be accesses with a Read or Write lock.  Recommended the UpgradeableRead is used.
        /// <seealso cref="cacheLock"/>
        /// </summary>
        public readonly IDictionary<string, Icon> iconCache = new Dictionary<string, Icon>(1000);

        public string PersistentIconCachePath { get; set; }
        public bool PersistentCache
        {
            // Disk storage is on only when Initialize received a non-empty path, or the path was
            // set directly.
            get { return !string.IsNullOrEmpty(PersistentIconCachePath); }
        }
        public ResourcesClient ResourcesClient { get; set; }

        public void Initialize(string physicalApplicationPath)
        {
            if (!string.IsNullOrEmpty(physicalApplicationPath))
                PersistentIconCachePath = Path.Combine(physicalApplicationPath, NORSAVAN_WEB_PROXY_IMAGE_CACHE);
            // A new client is created on each call, replacing any client assigned before.
            ResourcesClient = new ResourcesClient();
        }

        /// <summary>
        ///     Attempts to retrieve the icon for the right application <see cref="Icon.Id"/> and identified by <paramref name="id"/>
        ///     for the correct size as specified in <paramref name="size"/>
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id">The id of the application as specified in the LaunchUrl query String</param>
        /// <param name="iconUrl"></param>
        /// <param name="size">The specified size</param>
        /// <param name="extraHeaders">any extra headers to add to the request to retrieve the icon</param>
        /// <param name="iconPersistenceException"></param>
        /// <param name="clientAddress">The client address.</param>
        /// <param name="clientName">The client name.</param>
        /// <returns>The Icon</returns>
        public Icon GetIcon(string token, string id, string iconUrl, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName, out Exception iconPersistenceException)
        {
            iconPersistenceException = null;
            // The dictionary is checked first, so disk or network is used only on a miss.
            var icon = GetIconFromInMemoryCache(id, size);
            if (icon != null) return icon;

            if (PersistentCache)
            {
                icon = GetIconFromFileSystem(id, size);
                // An icon loaded from disk goes into the dictionary but is not written back to
                // disk.
                if (icon != null) return AddIconToInMemoryCache(id, size, icon);
            }

            icon = GetIconFromDS(iconUrl, id, size, token, extraHeaders, clientAddress, clientName);
            // The returned instance replaces the downloaded one, so if another thread cached this
            // key first, that icon is the one written and returned.
            icon = AddIconToInMemoryCache(id, size, icon);

            if (PersistentCache)
            {
                try
                {
                    WriteIconToFile(icon, id, size);
                }
                catch (Exception e)
                {
                    // Tags the exception with the icon id so the caller can tell which icon failed
                    // to persist; the icon is still returned.
                    e.Data["id"] = id;
                    iconPersistenceException = e;
                }
            }

            return icon;
        }

        private Icon GetIconFromInMemoryCache(string id, int size)
        {
            cacheLock.EnterReadLock();
            try
            {
                Icon icon;
                // The key is id and size concatenated as text, e.g. "app1" and 32 give "app132".
                iconCache.TryGetValue(id + size, out icon);
                if (icon != null) return icon;
            }
            finally
            {
                cacheLock.ExitReadLock();
            }
            return null;
        }

        private Icon AddIconToInMemoryCache(string id, int size, Icon icon)
        {
            // An upgradeable read lets the method check the key and then take the write lock
            // without releasing the lock in between; only one thread at a time can hold it.
            cacheLock.EnterUpgradeableReadLock();
            try
            {
                Icon cachedIcon;
                iconCache.TryGetValue(id + size, out cachedIcon);

                // Another thread may have stored this key since the caller's lookup, and that
                // earlier icon is kept.
                if (cachedIcon != null)
                    return cachedIcon;
                cacheLock.EnterWriteLock();
                try
                {
                    iconCache[id + size] = icon;
                    return icon;
                }
                finally
                {
                    cacheLock.ExitWriteLock();
                }
            }
            finally
            {
                cacheLock.ExitUpgradeableReadLock();
            }
        }

        private Icon GetIconFromDS(string iconUrl, string id, int size, string token, Dictionary<string, string> extraHeaders, string clientAddress, string clientName)
        {
            var iconBytes = ResourcesClient.GetPNGImageData(iconUrl, token, size, extraHeaders, clientAddress, clientName);
            var icon = new Icon(id, size, iconBytes, "image/png");
            return icon;
        }

        private void WriteIconToFile(Icon icon, string id, int size)
        {
            // Writes the marker, a flagged Id, Size, a flagged MimeType, then a byte length
            // followed by the bytes.
            using (var fileStream = new FileStream(FileNameFormat(id, size), FileMode.OpenOrCreate))
            using (var writer = new BinaryWriter(fileStream))
            {
                writer.Write(FILE_FORMAT_MARKER);
                WriteNullableString(writer, icon.Id);
                writer.Write(icon.Size);
                WriteNullableString(writer, icon.MimeType);
                if (icon.PngBytes == null)
                {
                    // A length of -1 stands for null bytes; the reader maps any negative length
                    // back to null.
                    writer.Write(-1);
                }
                else
                {
                    writer.Write(icon.PngBytes.Length);
                    writer.Write(icon.PngBytes);
                }

            }

        }

        private Icon GetIconFromFileSystem(string id, int size)
        {
            var fileName = FileNameFormat(id, size);
            Icon icon;
            if (File.Exists(fileName))
            {
                using (var fileStream = new FileStream(fileName, FileMode.Open))
                using (var reader = new BinaryReader(fileStream))
                {
                    // A file shorter than four bytes, or one with another marker, counts as a
                    // miss, so the icon is downloaded again; a file cut short after the marker
                    // makes a later read throw.
                    if (fileStream.Length < sizeof(int) || reader.ReadInt32() != FILE_FORMAT_MARKER)
                        return null;
                    var iconId = ReadNullableString(reader);
                    var iconSize = reader.ReadInt32();
                    var mimeType = ReadNullableString(reader);
                    var length = reader.ReadInt32();
                    // Values are read back in the same order WriteIconToFile wrote them.
                    var pngBytes = length < 0 ? null : reader.ReadBytes(length);
                    icon = new Icon(iconId, iconSize, pngBytes, mimeType);

                }

            } else {  
                return null;
            }
            return icon;
        }

        private static void WriteNullableString(BinaryWriter writer, string value)
        {
            // A bool flag comes before the string, because BinaryWriter cannot write a null
            // string.
            writer.Write(value != null);
            if (value != null)
                writer.Write(value);
        }

        private static string ReadNullableString(BinaryReader reader)
        {
            // Reverses WriteNullableString: a false flag yields null and no string is read.
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        private string FileNameFormat(string id, int size)
        {
            var fileName = string.Format(FILE_NAME_FORMATTER, PersistentIconCachePath, id, size);
            return fileName;
        }
    }
}
