// Stands in for ManagedEsent's Esent.Collections (not served; its ESENT engine is Windows' esent.dll): a sorted
// dictionary kept in one file of its directory, read when opened and written by Flush and Dispose.
namespace Microsoft.Isam.Esent.Collections.Generic
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;

    public class PersistentDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>, IDisposable
        where TKey : IComparable<TKey>
    {
        private readonly string file;

        public PersistentDictionary(string directory)
        {
            Directory.CreateDirectory(directory);
            file = Path.Combine(directory, "PersistentDictionary.edb");
            if (File.Exists(file))
            {
                using (var stream = File.OpenRead(file))
                {
                    foreach (var pair in (KeyValuePair<TKey, TValue>[])new BinaryFormatter().Deserialize(stream))
                    {
                        Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the entries to a new file that then replaces the dictionary's file.
        /// </summary>
        public void Flush()
        {
            lock (this)
            {
                var temporary = file + ".tmp";
                using (var stream = File.Create(temporary))
                {
                    new BinaryFormatter().Serialize(stream, this.ToArray());
                }

                File.Delete(file);
                File.Move(temporary, file);
            }
        }

        public void Dispose()
        {
            Flush();
        }
    }
}
