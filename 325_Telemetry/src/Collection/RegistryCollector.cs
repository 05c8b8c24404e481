/*
 * Serializes one fixed HKEY_LOCAL_MACHINE subtree to JSON and stores it as a single package entry.
 * Collect wraps the subtree in RegistryDictionaryFacade, which JavaScriptSerializer walks like a
 * dictionary, and each subkey appears as a nested facade, so the tree is emitted depth first with
 * all registry reads happening lazily during that walk. The JSON goes into a MemoryStream that is
 * rewound and handed to the package writer. DictionaryIteratorAdapter, declared in WmiCollector,
 * supplies the IDictionaryEnumerator.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Telemetry.Journal;
using System.Collections.Generic;
using System.Collections;
using System.Web.Script.Serialization;
using Telemetry.Tracing;

namespace Telemetry.Collection
{
    [Export(typeof (ICollector))]
    public class RegistryCollector : ICollector
    {
        public string CollectorID => "registry";

        public string ZipEntryName => "registry.json";

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            using (var stream = new MemoryStream())
            {              
                context.Journal.AddMessage("Registry", "Starting registry enumeration.");
                // The writer's last argument leaves stream open, so disposing the writer at the
                // end of this block flushes the JSON into stream without closing it; the facade,
                // and with it the opened key, is disposed at the same point.
                using (var data = new RegistryDictionaryFacade(@"Software\Obrotro", context.Journal))
                    using (var writer = new StreamWriter(stream, new UTF8Encoding(), 1024, true))
                        {
                            var serializer = new JavaScriptSerializer();
                            // The registry is read here, as the serializer enumerates the facade;
                            // a subkey that cannot be opened is journaled and left out instead of
                            // stopping the walk.
                            string output = serializer.Serialize(data);
                            writer.Write(output);                      
                        }
                context.Journal.AddMessage("Registry", "Registry enumeration completed.");
                //Reset seek to the beggining of the file            
                stream.Seek(0, SeekOrigin.Begin);

                packageWriter.WritePackage(ZipEntryName, stream);
                context.Journal.AddMessage("Registry", "Completed writing Registry output.");
            }
        }

        sealed class RegistryDictionaryFacade : IDictionary, IDisposable
        {
            readonly CollectionJournal _journal; 
            /// <summary>
            /// Null when the subkey does not exist, since OpenSubKey returns null then; enumeration
            /// then yields nothing.
            /// </summary>
            readonly RegistryKey _key;

            public RegistryDictionaryFacade(string path, CollectionJournal journal)
            {
                _journal = journal;
         
                using (var lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                {
                    _key = lmKey.OpenSubKey(path);
                }
            }

            /// <summary>
            /// Wraps an already-opened child key, which is released both by this facade's Dispose
            /// and by the using around it in InternalGetEnumerator.
            /// </summary>
            RegistryDictionaryFacade(RegistryKey key, CollectionJournal journal)
            {
                _journal = journal;
                _key = key;
            }

            /// <summary>
            /// foreach over the facade binds to this public method rather than the explicit
            /// IEnumerable one; no key is read until the first MoveNext.
            /// </summary>
            public IDictionaryEnumerator GetEnumerator()
            {
                return new DictionaryIteratorAdapter(InternalGetEnumerator());
            }

            /// <summary>
            /// Yields subkeys first, each keyed by its full path from RegistryKey.ToString with a
            /// nested facade as value, then each value of this key by name. Example: subkey A and
            /// value V give A's full path with A's facade, then V with its data.
            /// </summary>
            IEnumerator<DictionaryEntry> InternalGetEnumerator()
            {
                if (_key == null)
                    yield break;
                foreach (string subKeyName in _key.GetSubKeyNames())
                {
                    RegistryKey subKey = null;
                    try
                    {
                        subKey = _key.OpenSubKey(subKeyName);
                    }
                    catch (Exception ex)
                    {
                        // A subkey that cannot be opened, such as one this account may not read,
                        // is journaled with its parent path and skipped; using accepts the null.
                        subKey = null;
                        _journal.AddMessage("Registry", "An exception occurred opening '{1}\\{2}': {0}", ex.ToString(), _key.Name, subKeyName);
                    }
                    using (subKey)
                    {
                        if (subKey != null)
                        {
                            using (var iterator = new RegistryDictionaryFacade(subKey, _journal))
                            {
                                // The child facade and subKey are disposed when the iterator
                                // resumes past this yield, so the consumer must finish walking the
                                // child before the next MoveNext; JavaScriptSerializer recurses
                                // into the value first, which meets that.
                                yield return new DictionaryEntry(subKey.ToString(), iterator);
                            }
                            continue;
                        }
                    }
                }
                foreach (string valueName in _key.GetValueNames())
                {
                    yield return new DictionaryEntry(valueName, _key.GetValue(valueName));
                }
            }

            /// <summary>
            /// The key is released only on explicit Dispose; the finalizer passes false and touches
            /// no managed object.
            /// </summary>
            void Dispose(bool disposing)
            {
                if (disposing && _key != null)
                    _key.Dispose();
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~RegistryDictionaryFacade()
            {
                Dispose(false);
            }


            public void Add(object key, object value)
            {
                throw new NotImplementedException();
            }

            public void Clear()
            {
                throw new NotImplementedException();
            }

            public bool Contains(object key)
            {
                return false;
            }

            public bool IsFixedSize
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsReadOnly
            {
                get { throw new NotImplementedException(); }
            }

            public ICollection Keys
            {
                get { throw new NotImplementedException(); }
            }

            public void Remove(object key)
            {
                throw new NotImplementedException();
            }

            public ICollection Values
            {
                get { throw new NotImplementedException(); }
            }

            public object this[object key]
            {
                get
                {
                    throw new NotImplementedException();
                }
                set
                {
                    throw new NotImplementedException();
                }
            }

            public void CopyTo(Array array, int index)
            {
                throw new NotImplementedException();
            }

            public int Count
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsSynchronized
            {
                get { throw new NotImplementedException(); }
            }

            public object SyncRoot
            {
                get { throw new NotImplementedException(); }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                throw new NotImplementedException();
            }
        }
    }
}
