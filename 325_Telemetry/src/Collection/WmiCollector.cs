/*
 * Serializes a WMI namespace tree to JSON and stores it as one package entry. Collect wraps the
 * root namespace in WmiDictionaryFacade and lets JavaScriptSerializer enumerate it. The facade
 * yields each child namespace as a nested facade and instances of non-system classes as property
 * maps, so WMI is queried lazily during serialization. If a ManagementException escapes the walk,
 * the entry is still written, but empty. DictionaryIteratorAdapter adapts these iterators, and
 * those of the registry collector, to IDictionaryEnumerator.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using Telemetry.Journal;
using System.Collections.Generic;
using System.Collections;
using System.Web.Script.Serialization;
using Telemetry.Tracing;

namespace Telemetry.Collection
{
    [Export(typeof (ICollector))]
    public class WmiCollector : ICollector
    {
        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            using (var stream = new MemoryStream())
            {
                context.Journal.AddMessage("WMI", "Starting WMI enumeration.");
                try
                {
                    // As in the registry collector, leaveOpen keeps stream open after the writer
                    // flushes; Serialize builds the whole string before any byte reaches the
                    // stream.
                    using (WmiDictionaryFacade wmiData = new WmiDictionaryFacade(@"\\.\root\Obrotro", context.Journal))
                        using (StreamWriter output = new StreamWriter(stream, new UTF8Encoding(), 1024, true))
                        {
                            var serializer = new JavaScriptSerializer();
                            string wmiOut = serializer.Serialize(wmiData);
                            output.Write(wmiOut);
                        }

                }
                catch (ManagementException ex)
                {
                    // Only ManagementException is handled here; any other exception leaves Collect
                    // before the package is written.
                    context.Journal.AddMessage("WMI", "Encountered an exception enumerating the WMI : {0}.", ex.ToString());
                }

                context.Journal.AddMessage("WMI", "WMI enumeration completed.");
                //Reset seek to the beggining of the file            
                stream.Seek(0, SeekOrigin.Begin);


                packageWriter.WritePackage(ZipEntryName, stream);
                context.Journal.AddMessage("WMI", "completed writing WMI ouput.");


            }
        }

        public string CollectorID => "wmi";

        public string ZipEntryName => "wmi.json";

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        /// <summary>
        /// Read-only dictionary view of one WMI namespace path; it holds only the path and journal,
        /// so Dispose has nothing to release.
        /// </summary>
        sealed class WmiDictionaryFacade : IDictionary, IDisposable
        {
            readonly string _nameSpace; 
             readonly CollectionJournal _journal; 

            public WmiDictionaryFacade(string nameSpace, CollectionJournal journal)
            {
                _nameSpace = nameSpace;
                _journal = journal;
            }

            public IDictionaryEnumerator GetEnumerator()
            {
                return new DictionaryIteratorAdapter(InternalGetEnumerator());
            }

            /// <summary>
            /// Yields child namespaces first, each keyed by its full path with a nested facade. It
            /// then yields every instance of each class whose name lacks the "__" prefix, keyed by
            /// class name with a property map. A class with three instances yields its name three
            /// times, so the same key repeats in the JSON.
            /// </summary>
            IEnumerator<DictionaryEntry> InternalGetEnumerator()
            {
                var scope = new ManagementScope(_nameSpace);
                var query = new WqlObjectQuery("select * from meta_class");
                // The meta_class query lists the class definitions of this namespace; it runs only
                // at searcher.Get, after the child namespaces have been yielded.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);

                var nameSpaceClass = new ManagementClass(new ManagementScope(_nameSpace), new ManagementPath("__namespace"), null);
               
                ManagementObjectCollection nameSpaces = null;
                try
                {
                    // If the namespace cannot be listed, the error is journaled and nothing is
                    // yielded, not even its classes, since the class walk sits inside the same
                    // null check.
                    nameSpaces = nameSpaceClass.GetInstances();
                }
                catch (ManagementException mex)
                {
                    _journal.AddMessage("WMI", "Encountered an exception enumerating the namespace '{0}': {1}", _nameSpace, mex.ToString());
                }
                
                if (nameSpaces != null)
                {
                    foreach (var ns in nameSpaces)
                    {
                        // Example: a child named B under \\.\root\A gives the key and path
                        // \\.\root\A\B.
                        var nsName = _nameSpace + @"\" + ns["Name"];
                        using (var iterator = new WmiDictionaryFacade(nsName, _journal))
                        {
                            yield return new DictionaryEntry(nsName, iterator);
                        }
                    }
                    var namespaces = searcher.Get().OfType<ManagementClass>();
                    foreach (var ns in namespaces)
                    {
                        var name = ns["__CLASS"].ToString();
                        // Names starting with "__" are WMI system classes, which are left out.
                        if (!name.StartsWith("__"))
                        {
                            foreach (var ns2 in ns.GetInstances())
                            {
                                // Properties are copied to strings now, so the yielded map does
                                // not depend on the WMI object afterward.
                                var myPropertyDictionary = AddProperties(ns2);
                                yield return new DictionaryEntry(name, myPropertyDictionary);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Copies every property into a string map: a null value becomes the text "null" and
            /// others use ToString, so a string-array property becomes "System.String[]".
            /// </summary>
            private IDictionary AddProperties(ManagementBaseObject ns)
            {
                IDictionary myPropertyDictionary = new Dictionary<string, string>();
                foreach (var p in ns.Properties)
                {
                    var propertyVal = (p.Value != null) ? p.Value.ToString() : "null";
                    myPropertyDictionary.Add(p.Name, propertyVal);
                }
                return myPropertyDictionary;
            }
            void Dispose(bool disposing)
            {

            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~WmiDictionaryFacade()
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
        /// <summary>
        /// Forwards IDictionaryEnumerator calls to a generic DictionaryEntry iterator; Entry, Key,
        /// Value and Current all read its current item, so they are meaningful only after MoveNext
        /// returns true. Reset is forwarded, and iterators from C# iterator blocks throw
        /// NotSupportedException on it.
        /// </summary>
        public class DictionaryIteratorAdapter : IDictionaryEnumerator
        {
            readonly IEnumerator<DictionaryEntry> _enumerator;
            public DictionaryIteratorAdapter(IEnumerator<DictionaryEntry> enumerator)
            {
                _enumerator = enumerator;
            }

            public DictionaryEntry Entry
            {
                get { return _enumerator.Current; }
            }

            public object Key
            {
                get { return _enumerator.Current.Key; }
            }

            public object Value
            {
                get { return _enumerator.Current.Value; }
            }

            public object Current
            {
                get { return _enumerator.Current; }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

        }
    }
}
