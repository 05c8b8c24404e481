/*
 * Builds a "checkReport" data contract describing one machine's check outcome and serializes it as
 * XML, JSON or HTML. Each static Generate method constructs a Report and calls one serializer.
 * HTML is the XML form run through an XSLT stylesheet that the static constructor compiles once
 * from an embedded resource. The constructor fills the summary and, depending on machine type,
 * per-check lists that name every catalogued issue and flag whether the machine's alerts include
 * it. Separate helpers turn a result dictionary's "refs" and "activateAlerts" entries into sets of
 * alert ids reachable from each activated alert.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;

namespace Obrotro.SmartChecks.ResultTransform
{
    /// <summary>
    /// Name and empty Namespace make the serialized root element checkReport with no XML namespace;
    /// member elements take their DataMember names.
    /// </summary>
    [DataContract(Name="checkReport", Namespace="")]
    public class Report
    {
        [DataContract(Namespace = "")]
        private class Summary
        {
            /// <summary>
            /// Kept as a preformatted string with no public getter, so only the text is serialized;
            /// the '/' and ':' in the pattern are replaced by the current culture's separators.
            /// </summary>
            [DataMember(Name = "generatedOn")]
            String mGeneratedOn;

            public DateTime GeneratedOn { set { mGeneratedOn = value.ToString("MM/dd/yyyy HH:mm:ss"); } }

            [DataMember(Name = "siteId")]
            public Guid SiteId { get; set; }

            [DataMember(Name = "targetMachine")]
            public String TargetMachine { get; set; }

            [DataMember(Name = "numberOfAlertsRaised")]
            public Int32 NumberOfAlertsRaised { get; set; }
        }

        /// <summary>
        /// The three alert-data contracts share one shape and differ only in contract name, which
        /// sets the element name of each list item in XML.
        /// </summary>
        [DataContract(Name = "alertDataDDCConfigurationCheck", Namespace = "")]
        private class AlertDataDDCConfigurationCheck
        {
            [DataMember(Name = "alert")]
            public String AlertCondition { get; set; }

            [DataMember(Name = "isActive")]
            public Boolean IsActive { get; set; }
        }

        [DataContract(Name = "alertDataSiteHealthCheck", Namespace = "")]
        private class AlertDataSiteHealthCheck
        {
            [DataMember(Name = "alert")]
            public String AlertCondition { get; set; }

            [DataMember(Name = "isActive")]
            public Boolean IsActive { get; set; }
        }

        [DataContract(Name = "alertDataVDAHealthCheck", Namespace = "")]
        private class AlertDataVDAHealthCheck
        {
            [DataMember(Name = "alert")]
            public String AlertCondition { get; set; }

            [DataMember(Name = "isActive")]
            public Boolean IsActive { get; set; }
        }

        private class AlertData
        {
            [DataMember(Name = "alert")]
            public String AlertCondition { get; set; }

            [DataMember(Name = "isActive")]
            public Boolean IsActive { get; set; }
        }

        /// <summary>
        /// The checkName argument reaches the constructor as its machine type, so only "vda",
        /// "tsvda" or "ddc" (any case) produce detail lists.
        /// </summary>
        public static String GenerateXml(String checkName, String siteId, MachineReport machineReport, AlertDetails alertDetails, IDictionary alertConditions = null)
        {
            return new Report(checkName, siteId, machineReport, alertDetails, alertConditions).ToXml();
        }

        public static String GenerateJson(String checkName, String siteId, MachineReport machineReport, AlertDetails alertDetails, IDictionary alertConditions = null)
        {
            return new Report(checkName, siteId, machineReport, alertDetails, alertConditions).ToJson();
        }

        public static String GenerateHtml(String checkName, String siteId, MachineReport machineReport, AlertDetails alertDetails, IDictionary alertConditions = null)
        {
            return new Report(checkName, siteId, machineReport, alertDetails, alertConditions).ToHtml();
        }

        /// <summary>
        /// Order fixes the sequence of members in the serialized output.
        /// </summary>
        [DataMember(Name = "checkName", Order = 0)]
        private String mCheckName;

        [DataMember(Name = "summary", Order = 1)]
        private Summary mSummary;

        /// <summary>
        /// Lists for checks that do not apply to the machine type stay null and are serialized as
        /// null values.
        /// </summary>
        [DataMember(Name = "detailsVDAHealthCheck", Order = 2)]
        private IList<AlertDataVDAHealthCheck> mDetailsVDAHealthCheck;

        [DataMember(Name = "detailsSiteHealthCheck", Order = 3)]
        private IList<AlertDataSiteHealthCheck> mDetailsSiteHealthCheck;

        [DataMember(Name = "detailsDDConfiguratonCheck", Order = 4)]
        private IList<AlertDataDDCConfigurationCheck> mDetailsDDCConfigurationCheck;

        /// <summary>
        /// Each flag is set to true by the builder that fills the matching list.
        /// </summary>
        [DataMember(Name = "isVDAHealthCheckActive", Order = 5)]
        private bool IsVDAHealthCheckActive { get; set; }

        [DataMember(Name = "isSiteHealthCheckActive", Order = 6)]
        private bool IsSiteHealthCheckActive { get; set; }

        [DataMember(Name = "isDDCConfigurationCheckActive", Order = 7)]
        private bool IsDDCConfigurationCheckActive { get; set; }

        private static XslCompiledTransform mXslCompiledTransform;

        /// <summary>
        /// Runs once before Report is first used; if the stylesheet resource cannot be loaded,
        /// every later use of Report fails with a TypeInitializationException.
        /// </summary>
        static Report()
        {
            Assembly.GetExecutingAssembly().GetManifestResourceNames();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CheckResultTransform.Properties.HtmlReport.xslt"))
            {
                mXslCompiledTransform = new XslCompiledTransform();
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    mXslCompiledTransform.Load(reader);
                }
            }
        }

        /// <summary>
        /// siteId has to parse as a Guid or the constructor throws FormatException. "vda" and
        /// "tsvda" both build the VDA list, while "ddc" builds both the configuration and site
        /// health lists. Any other type builds no list but still records the summary.
        /// </summary>
        private Report(String machineType, String siteId, MachineReport machineReport, AlertDetails alertDetails, IDictionary alertConditions)
        {
            mCheckName = "Diagnose";
            mSummary = new Summary
            {
                GeneratedOn = DateTime.Now,
                SiteId = new Guid (siteId),
                TargetMachine = machineReport.fqdn
            };

            IsSiteHealthCheckActive = false;
            IsVDAHealthCheckActive = false;
            IsSiteHealthCheckActive = false;

            switch (machineType.ToLower())
            {
                case "vda":
                    mDetailsVDAHealthCheck = BuildDetailsVDAHealthCheck(machineReport.alerts, 
                        alertDetails.VDAHealthCheck, alertConditions);
                    break;
                case "ddc":
                    mDetailsDDCConfigurationCheck = BuildDetailsDDCConfigurationCheck(machineReport.alerts, 
                        alertDetails.DDCConfigurationCheck,alertConditions);
                    mDetailsSiteHealthCheck = BuildDetailsSiteHealthCheck(machineReport.alerts, 
                        alertDetails.SiteHealthCheck, alertConditions);
                    break;
                case "tsvda":
                    mDetailsVDAHealthCheck = BuildDetailsVDAHealthCheck(machineReport.alerts,
                        alertDetails.VDAHealthCheck, alertConditions);
                    break;
                default:
                    break;
            }
            // Counts every alert on the machine, including any whose key is absent from the
            // catalogue.
            mSummary.NumberOfAlertsRaised = machineReport.alerts.Length;
        }

        /// <summary>
        /// Lists every catalogued site health issue under its localized name, with IsActive true
        /// when any machine alert has the same issueKey (exact, case-sensitive match). The resource
        /// key is the issue key with '.' replaced by '__' and '-' by '_', so "a.b-c" looks up
        /// "a__b_c". Names are keyed case-insensitively, so two issues with the same name, or a key
        /// with no resource and thus a null name, make Add throw.
        /// </summary>
        private IList<AlertDataSiteHealthCheck> BuildDetailsSiteHealthCheck(TerminalAlert[] alerts, IssueDetail[] issueDetails, IDictionary alertConditions)
        {
            IsSiteHealthCheckActive = true;
            Dictionary<string, AlertDataSiteHealthCheck> alertConditionList = new Dictionary<string, AlertDataSiteHealthCheck>(StringComparer.InvariantCultureIgnoreCase);
            foreach (IssueDetail issueDetail in issueDetails)
            {
                string issuekey = issueDetail.issueKey;
                string issueName = CheckResultTransform.Properties.IssueName.ResourceManager.GetString(issueDetail.issueKey.Replace(".", "__").Replace("-", "_"));
                bool issueexist = false;
                foreach (TerminalAlert alert in alerts)
                {
                    if (issuekey == alert.issueKey)
                        issueexist = true;
                }

                alertConditionList.Add(issueName, new AlertDataSiteHealthCheck { AlertCondition = issueName, IsActive = issueexist });
            }

            // Sorted by String.Compare, which compares names using the current culture.
            List<AlertDataSiteHealthCheck> list_out_alertconditionlist = new List<AlertDataSiteHealthCheck>(alertConditionList.Values);
            list_out_alertconditionlist.Sort((AlertDataSiteHealthCheck ad1, AlertDataSiteHealthCheck ad2) => String.Compare(ad1.AlertCondition, ad2.AlertCondition));
            return list_out_alertconditionlist;
        }

        /// <summary>
        /// Same procedure as the site health builder, applied to the VDA catalogue.
        /// </summary>
        private IList<AlertDataVDAHealthCheck> BuildDetailsVDAHealthCheck(TerminalAlert[] alerts, IssueDetail[] issueDetails, IDictionary alertConditions)
        {
            IsVDAHealthCheckActive = true;
            Dictionary<string, AlertDataVDAHealthCheck> alertConditionList = new Dictionary<string, AlertDataVDAHealthCheck>(StringComparer.InvariantCultureIgnoreCase);
            // Loads the resource set for the current UI culture, falling back to parent cultures
            // and creating it if needed; the returned set is not kept and GetString below does its
            // own lookup.
            CheckResultTransform.Properties.IssueName.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            foreach (IssueDetail issueDetail in issueDetails)
            {
                string issuekey = issueDetail.issueKey;
                string issueName = CheckResultTransform.Properties.IssueName.ResourceManager.GetString(issueDetail.issueKey.Replace(".", "__").Replace("-", "_"));
                bool issueexist = false;
                foreach (TerminalAlert alert in alerts)
                {
                    if (issuekey == alert.issueKey)
                        issueexist = true;
                }

                alertConditionList.Add(issueName, new AlertDataVDAHealthCheck { AlertCondition = issueName, IsActive = issueexist });
            }

            List<AlertDataVDAHealthCheck> list_out_alertconditionlist = new List<AlertDataVDAHealthCheck>(alertConditionList.Values);
            list_out_alertconditionlist.Sort((AlertDataVDAHealthCheck ad1, AlertDataVDAHealthCheck ad2) => String.Compare(ad1.AlertCondition, ad2.AlertCondition));
            return list_out_alertconditionlist;
        }

        /// <summary>
        /// Same procedure again for the DDC configuration catalogue.
        /// </summary>
        private IList<AlertDataDDCConfigurationCheck> BuildDetailsDDCConfigurationCheck(TerminalAlert[] alerts, IssueDetail[] issueDetails, IDictionary alertConditions)
        {
            IsDDCConfigurationCheckActive = true;
            Dictionary<string, AlertDataDDCConfigurationCheck> alertConditionList = new Dictionary<string, AlertDataDDCConfigurationCheck>(StringComparer.InvariantCultureIgnoreCase);
            CheckResultTransform.Properties.IssueName.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            foreach (IssueDetail issueDetail in issueDetails)
            {
                string issuekey = issueDetail.issueKey;
                string issueName = CheckResultTransform.Properties.IssueName.ResourceManager.GetString(issueDetail.issueKey.Replace(".", "__").Replace("-", "_"));
                bool issueexist = false;
                foreach (TerminalAlert alert in alerts)
                {
                    if (issuekey == alert.issueKey)
                        issueexist = true;
                }

                alertConditionList.Add(issueName, new AlertDataDDCConfigurationCheck { AlertCondition = issueName, IsActive = issueexist });
            }

            List<AlertDataDDCConfigurationCheck> list_out_alertconditionlist = new List<AlertDataDDCConfigurationCheck>(alertConditionList.Values);
            list_out_alertconditionlist.Sort((AlertDataDDCConfigurationCheck ad1, AlertDataDDCConfigurationCheck ad2) => String.Compare(ad1.AlertCondition, ad2.AlertCondition));

            return list_out_alertconditionlist;
        }

        /// <summary>
        /// Indexes each reference sequence under its first id. "refs" may hold a sequence of
        /// sequences or a single sequence; [[3,5,7],[5,9]] gives {3: [3,5,7], 5: [5,9]}. Anything
        /// else leaves the dictionary empty, and two sequences starting with the same id make Add
        /// throw.
        /// </summary>
        private IDictionary<Int32, IEnumerable<Int32>> BuildReferenceDictionary(IDictionary result)
        {
            IDictionary<Int32, IEnumerable<Int32>> referenceDictionary = new Dictionary<Int32, IEnumerable<Int32>>();

            IEnumerable<IEnumerable<Int32>> references = null;
            IEnumerable<Int32> reference = null;
            if ((references = result["refs"] as IEnumerable<IEnumerable<Int32>>) != null)
            {
                foreach (var x in references)
                {
                    AddReference(x, referenceDictionary);
                }
            }
            else if ((reference = result["refs"] as IEnumerable<Int32>) != null)
            {
                AddReference(reference, referenceDictionary);
            }
            return referenceDictionary;
        }

        /// <summary>
        /// "activateAlerts" may be a sequence of ids or one boxed int; each id becomes the root of
        /// one set in the returned list, in input order, and duplicate roots produce duplicate
        /// sets.
        /// </summary>
        private IList<HashSet<Int32>> PlantReferenceForest(IDictionary result, IDictionary<Int32, IEnumerable<Int32>> referenceDictionary)
        {
            List<HashSet<Int32>> referenceForest = new List<HashSet<Int32>>();
            IEnumerable<Int32> roots = null;
            Int32? root = null;
            if ((roots = result["activateAlerts"] as IEnumerable<Int32>) != null)
            {
                foreach (Int32 activatedAlert in roots)
                {
                    var referenceTree = PlantReferenceTree(activatedAlert, referenceDictionary);
                    referenceForest.Add(referenceTree);
                }
            }
            else if ((root = result["activateAlerts"] as Int32?) != null)
            {
                var referenceTree = PlantReferenceTree(root.Value, referenceDictionary);
                referenceForest.Add(referenceTree);
            }
            return referenceForest;
        }

        /// <summary>
        /// Breadth-first walk from root: each visited sequence adds all its ids to the set, and ids
        /// that are new and head a sequence of their own are queued for expansion. With the
        /// dictionary above and root 3, [3,5,7] adds 3, 5 and 7 and queues 5, then [5,9] adds 9,
        /// giving {3,5,7,9}. The set keeps cycles from looping, and a root with no sequence throws
        /// KeyNotFoundException.
        /// </summary>
        private HashSet<Int32> PlantReferenceTree(Int32 root, IDictionary<Int32, IEnumerable<Int32>> referenceDictionary)
        {
            HashSet<Int32> referenceTreeNodes = new HashSet<Int32>();
            Queue<Int32> visitedRootQueue = new Queue<Int32>();
            IEnumerable<Int32> currentReference = referenceDictionary[root];
            do
            {
                var referenceEnumerator = currentReference.GetEnumerator();
                referenceEnumerator.MoveNext();
                Int32 alertId = referenceEnumerator.Current;
                // The first id is the sequence's own key, already being expanded, so it is only
                // recorded, not queued.
                referenceTreeNodes.Add(alertId);
                while (referenceEnumerator.MoveNext())
                {
                    if (referenceTreeNodes.Add(alertId = referenceEnumerator.Current) && referenceDictionary.ContainsKey(alertId))
                    {
                        visitedRootQueue.Enqueue(alertId);
                    }
                }
                if (visitedRootQueue.Count != 0)
                {
                    currentReference = referenceDictionary[visitedRootQueue.Dequeue()];
                }
                else
                {
                    currentReference = null;
                }
            }
            while (currentReference != null);
            return referenceTreeNodes;
        }

        /// <summary>
        /// The first id of the sequence becomes its key; the whole sequence, first id included, is
        /// stored as the value.
        /// </summary>
        private void AddReference(IEnumerable<Int32> reference, IDictionary<Int32, IEnumerable<Int32>> referenceDictionary)
        {
            var referenceEnumerator = reference.GetEnumerator();
            referenceEnumerator.MoveNext();
            Int32 alertId = referenceEnumerator.Current;
            referenceDictionary.Add(alertId, reference);
        }

        private String ToXml()
        {
            DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(Report));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                dataContractSerializer.WriteObject(memoryStream, this);
                // The serializer writes UTF-8 to the stream, so the bytes are decoded the same
                // way.
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        private String ToJson()
        {
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(Report));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                dataContractJsonSerializer.WriteObject(memoryStream, this);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        private String ToHtml()
        {
            DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(Report));
            using (MemoryStream memoryStreamInput = new MemoryStream())
            {
                using (MemoryStream memoryStreamOutput = new MemoryStream())
                {
                    dataContractSerializer.WriteObject(memoryStreamInput, this);
                    // Rewinds the buffer so the reader starts at the serialized XML instead of at
                    // its end.
                    memoryStreamInput.Position = 0;
                    using (XmlReader xmlReader = XmlReader.Create(memoryStreamInput))
                    using (XmlWriter xmlWriter = XmlWriter.Create(memoryStreamOutput, mXslCompiledTransform.OutputSettings))
                    {
                        mXslCompiledTransform.Transform(xmlReader, xmlWriter);
                    }
                    // Runs after the writer's using block has disposed it, so all transformed
                    // output has been flushed into the buffer.
                    return Encoding.UTF8.GetString(memoryStreamOutput.ToArray());
                }
            }

        }
    }
}
