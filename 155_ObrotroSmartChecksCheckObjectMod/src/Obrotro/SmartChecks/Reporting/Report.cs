/*
 * Turns a check's result dictionary into a report of alert conditions, each marked active or
 * inactive, and serializes it as XML, JSON or HTML. The private constructor fills a data-contract
 * graph: first the summary, then detail rows from BuildDetails. BuildDetails follows reference
 * chains from the activated roots and decides, for each alert, whether its ref falls inside one of
 * them. The HTML form serializes the graph to XML and runs it through an XSLT, which the static
 * constructor loads once along with two JSON lookup tables from embedded resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Xsl;


namespace Obrotro.SmartChecks.Reporting
{
    /// <summary>
    /// Empty namespaces keep element names unqualified. The Order values below fix the element
    /// order as checkName, summary, details.
    /// </summary>
    [DataContract(Name = "checkReport", Namespace = "")]
    public class Report
    {
        [DataContract(Namespace = "")]
        private class Summary
        {
            [DataMember(Name = "generatedOn")]
            private string mGeneratedOn;

            //setting it to string to get around serializer issue where
            //it always serializes {0001-01-01}
            public DateTime GeneratedOn
            {
                set
                {
                    // Formatted as month/day/year with a 24-hour clock in local time. The '/' and
                    // ':' in the format take the current culture's separators.
                    mGeneratedOn = value.ToString("MM/dd/yyyy HH:mm:ss");
                }
            }
            
            [DataMember(Name = "siteId")]
            public Guid SiteId { get; set; }

            [DataMember(Name = "targetMachine")]
            public string TargetMachine { get; set; }

            [DataMember(Name = "numberOfAlertsRaised")]
            public int NumberOfAlertsRaised { get; set; }
        }


        [DataContract(Name = "alertData", Namespace = "")]
        private class AlertData
        {
            [DataMember(Name = "alert")]
            public string AlertCondition { get; set; }

            [DataMember(Name = "isActive")]
            public bool IsActive { get; set; }
        }

        [DataMember(Name = "checkName", Order = 0)]
        private string mCheckName;

        [DataMember(Name = "summary", Order = 1)]
        private Summary mSummary;

        [DataMember(Name = "details", Order = 2)]
        private IList<AlertData> mDetails;

        /// <summary>
        /// These three static members are filled once by the static constructor and shared by all
        /// reports.
        /// </summary>
        private static XslCompiledTransform mXslCompiledTransform;

        private static IDictionary<string, string> mAlertConditions;

        private static IDictionary<string, string> mAlertToCheckMap;


        private Report(string checkName,
                        Guid siteId,
                        string targetMachine,
                        IDictionary result,
                        IDictionary alertConditions)
        {
            mCheckName = checkName;

            mSummary = new Summary();
            mSummary.GeneratedOn = DateTime.Now;
            mSummary.SiteId = siteId;
            mSummary.TargetMachine = targetMachine;

            int numberOfAlertsRaised;
            // BuildDetails also returns the count of active rows, which is why the summary count
            // is set only after it runs.
            mDetails = BuildDetails(result, alertConditions, out numberOfAlertsRaised);

            mSummary.NumberOfAlertsRaised = numberOfAlertsRaised;
        }

        /// <summary>
        /// An alert is active if its "ref" value lies in the tree of any activated root. Rows are
        /// keyed by alert id after mapping through mAlertToCheckMap, so alerts mapping to the same
        /// check share one row, active if any of them is. numberOfAlertsRaised counts active rows,
        /// not alerts. Example: ids a and b both map to X, with refs 3 and 9, and the forest is
        /// {1,2,3}. The result is one row X, active, with a count of 1.
        /// </summary>
        private IList<AlertData> BuildDetails(IDictionary result, IDictionary alertConditions, out int numberOfAlertsRaised)
        {
            numberOfAlertsRaised = 0;

            var referenceDictionary = BuildReferenceDictionary(result);

            var referenceForest = PlantReferenceForest(result, referenceDictionary);

            var alertDataDictionary = new Dictionary<string, AlertData>(StringComparer.InvariantCultureIgnoreCase);
            // "alerts" may be a sequence of dictionaries or a single one, as a Result stores a
            // lone alert bare; a missing key or another shape throws here.
            var alerts = result["alerts"] as IEnumerable<IDictionary> ?? new[] { (IDictionary) result["alerts"] };
            foreach (var alert in alerts)
            {
                var keysEnumerator = alert.Keys.GetEnumerator();
                var valuesEnumerator = alert.Values.GetEnumerator();
                bool isKeyFound = false;
                // Keys and Values are walked in step to find the value paired with "ref". The
                // match is case-sensitive and stops at the first hit, so an alert without that key
                // stays inactive.
                while (keysEnumerator.MoveNext() && valuesEnumerator.MoveNext())
                {
                    if (keysEnumerator.Current.Equals("ref"))
                    {
                        // The value must be a boxed int; any other type throws
                        // InvalidCastException.
                        var @ref = (int) valuesEnumerator.Current;
                       
                        foreach (var reference in referenceForest)
                        {
                            if (reference.Contains(@ref))
                            {
                                isKeyFound = true;
                                break;
                            }
                        }
                        break;
                    }
                }

                
                var alerttId = alert["alrtId"].ToString();
                if (mAlertToCheckMap.ContainsKey(alerttId))
                {
                    alerttId = mAlertToCheckMap[alerttId];
                }
                if (!alertDataDictionary.ContainsKey(alerttId))
                {
                    // The display text comes first from the caller's alertConditions, then from
                    // the embedded table, and otherwise is the id itself.
                    var condition = "";
                    if(alertConditions != null && alertConditions.Contains(alerttId))
                    {
                        condition = alertConditions[alerttId].ToString();
                    }
                    else if (mAlertConditions.ContainsKey(alerttId))
                    {
                        condition = mAlertConditions[alerttId];
                    }
                    else
                    {
                        condition = alerttId;
                    }

                    alertDataDictionary.Add(alerttId, new AlertData() {AlertCondition = condition, IsActive = isKeyFound});
                    if (isKeyFound) { ++numberOfAlertsRaised; }
                }
                else if (isKeyFound)
                {
                    var alertData = alertDataDictionary[alerttId];
                    if (!alertData.IsActive)
                    {
                        alertData.IsActive = true;
                        ++numberOfAlertsRaised;
                    }
                }

            }

            var alertDataList = new List<AlertData>(alertDataDictionary.Values);
            // Rows are ordered by display text using a culture-sensitive comparison.
            alertDataList.Sort((ad1, ad2) => string.Compare(ad1.AlertCondition, ad2.AlertCondition));

            return alertDataList;
        }

        /// <summary>
        /// "refs" is either a sequence of int sequences or a single int sequence. Each sequence is
        /// keyed by its first element, so two sequences sharing a first element make Add throw
        /// ArgumentException. A null value or any other shape yields an empty map.
        /// </summary>
        private IDictionary<int, IEnumerable<int>> BuildReferenceDictionary(IDictionary result)
        {
            var referenceDictionary = new Dictionary<int, IEnumerable<int>>();

            IEnumerable<IEnumerable<int>> refs;
            IEnumerable<int> sRef;

            if ((refs = result["refs"] as IEnumerable<IEnumerable<int>>) != null)
            {
                foreach (var r in refs)
                {
                    AddReference(r, referenceDictionary);
                }
            }
            else if ((sRef = result["refs"] as IEnumerable<int>) != null)
            {
                AddReference(sRef, referenceDictionary);
            }

            return referenceDictionary;
        }

        /// <summary>
        /// "activateAlerts" is either an int sequence or a single int, and each value roots one
        /// tree. A null value or any other shape leaves the forest empty, so no alert can be
        /// active.
        /// </summary>
        private IList<HashSet<int>> PlantReferenceForest(IDictionary result, IDictionary<int, IEnumerable<int>> referenceDictionary)
        {
            var referenceForest = new List<HashSet<int>>();

            IEnumerable<int> activateAlertsCollection;
            int? activateAlertsValue = null;
            if ((activateAlertsCollection = result["activateAlerts"] as IEnumerable<int>) != null)
            {
                foreach (int activateAlert in activateAlertsCollection)
                {
                    var referenceTree = PlantReferenceTree(activateAlert, referenceDictionary);
                    referenceForest.Add(referenceTree);
                }
            }
            else if ((activateAlertsValue = result["activateAlerts"] as int?) != null)
            {
                var referenceTree = PlantReferenceTree(activateAlertsValue.Value, referenceDictionary);
                referenceForest.Add(referenceTree);
            }

            return referenceForest;
        }

        /// <summary>
        /// Breadth-first walk where each sequence's first element is its own node and the rest are
        /// its children. A child is queued only if it is new to the set and has its own sequence,
        /// which also stops cycles. The root must be a key in the map, or the lookup throws
        /// KeyNotFoundException. Example: refs [1,2,3], [2,4], [4,1] from root 1 give {1,2,3} and
        /// queue 2. Expanding 2 adds and queues 4, and 4 meets 1 again, ending with {1,2,3,4}.
        /// </summary>
        private HashSet<int> PlantReferenceTree(int root,
                                         IDictionary<int, IEnumerable<int>> referenceDictionary)
        {
            var referenceTree = new HashSet<int>();

            var queue = new Queue<int>();
            var current = referenceDictionary[root];

            //BFS
            do
            {
                var currentEnumerator = current.GetEnumerator();
                currentEnumerator.MoveNext();
                referenceTree.Add(currentEnumerator.Current);
                while (currentEnumerator.MoveNext())
                {
                    if (referenceTree.Add(currentEnumerator.Current) &&
                        referenceDictionary.ContainsKey(currentEnumerator.Current))
                    {
                        queue.Enqueue(currentEnumerator.Current);
                    }
                }
                current = 0 < queue.Count ? referenceDictionary[queue.Dequeue()] : null;
            } while (current != null);

            return referenceTree;
        }

        private void AddReference(IEnumerable<int> reference,
                                  IDictionary<int, IEnumerable<int>> referenceDictionary)
        {
            var enumerator = reference.GetEnumerator();
            enumerator.MoveNext();
            var key = enumerator.Current;
            referenceDictionary.Add(key, reference);
        }

        private string ToXml()
        {
            var xs = new DataContractSerializer(typeof(Report));
            using (var ms = new MemoryStream())
            {
                xs.WriteObject(ms, this);
                // Both serializers here write UTF-8, so the buffer is decoded the same way.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private string ToJson()
        {
            var jsonSerializer = new DataContractJsonSerializer(typeof(Report));
            using (var ms = new MemoryStream())
            {
                jsonSerializer.WriteObject(ms, this);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private string ToHtml()
        {
            var xs = new DataContractSerializer(typeof(Report));
            using (var ms = new MemoryStream())
            using (var ms2 = new MemoryStream())
            {
                xs.WriteObject(ms, this);

                //reset memory stream position
                ms.Position = 0;

                // The writer uses the stylesheet's own output settings. It is disposed before ms2
                // is read, so all buffered output has been flushed.
                using (var xmlReader = XmlReader.Create(ms))
                using (var xmlWriter = XmlWriter.Create(ms2, mXslCompiledTransform.OutputSettings))
                {
                    mXslCompiledTransform.Transform(xmlReader, xmlWriter);
                }

                return Encoding.UTF8.GetString(ms2.ToArray());
            }
        }

        /// <summary>
        /// The three Generate methods differ only in the serializer called. Passing null for
        /// alertConditions leaves only the embedded table and the raw id as sources of display
        /// text.
        /// </summary>
        public static string GenerateXml(string checkName,
                                         Guid siteId,
                                         string targetMachine,
                                         IDictionary result,
                                         IDictionary alertConditions = null)
        {
            return new Report(checkName, siteId, targetMachine, result, alertConditions).ToXml();
        }

        public static string GenerateJson(string checkName,
                                          Guid siteId,
                                          string targetMachine,
                                          IDictionary result,
                                          IDictionary alertConditions = null)
        {
            return new Report(checkName, siteId, targetMachine, result, alertConditions).ToJson(); 
        }

        public static string GenerateHtml(string checkName,
                                          Guid siteId,
                                          string targetMachine,
                                          IDictionary result,
                                          IDictionary alertConditions = null)
        {
            return new Report(checkName, siteId, targetMachine, result, alertConditions).ToHtml();
        }

        /// <summary>
        /// Runs once per AppDomain. If a resource is missing or malformed, the exception surfaces
        /// as TypeInitializationException on this and every later use of Report.
        /// </summary>
        static Report()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Obrotro.SmartChecks.CheckObjectModel.Reporting.HtmlReport.xslt"))
            {
                mXslCompiledTransform = new XslCompiledTransform();
                using (var reader = XmlReader.Create(stream))
                {
                    mXslCompiledTransform.Load(reader);
                }
            }

            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Obrotro.SmartChecks.CheckObjectModel.Reporting.AlertConditions.json")))
            {
                var jsonSerializer = new JavaScriptSerializer();
                mAlertConditions = jsonSerializer.Deserialize<IDictionary<string, string>>(reader.ReadToEnd());
                // Each deserialized map is copied into a case-insensitive dictionary so id lookups
                // ignore case; a null result stays null.
                mAlertConditions = mAlertConditions == null ? 
                    null : new Dictionary<string, string>(mAlertConditions, StringComparer.InvariantCultureIgnoreCase);
            }

            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Obrotro.SmartChecks.CheckObjectModel.Reporting.AlertToCheckMap.json")))
            {
                var jsonSerializer = new JavaScriptSerializer();
                mAlertToCheckMap = jsonSerializer.Deserialize<IDictionary<string, string>>(reader.ReadToEnd());
                mAlertToCheckMap = mAlertToCheckMap == null ? 
                    null : new Dictionary<string, string>(mAlertToCheckMap, StringComparer.InvariantCultureIgnoreCase);
            }
        }
    }
}
