/*
 * Runs each enabled PowerShell data point from an XML file beside the assembly and writes the
 * non-empty results as one JSON package entry, keyed by each data point's Text attribute.
 * Collection stops early when CheckSFPrerequisites reports the machine unsuitable, and a failing
 * data point is journaled and skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Xml;
using Newtonsoft.Json;
using Telemetry.ScoutCollector;

namespace Telemetry.Collection
{
    [Export(typeof(ICollector))]
    public class StoreFrontCollector : ICollector
    {
        private string collectorID = "storefront";
        public string ZipEntryName => $"{collectorID}.json";
        /// <summary>
        /// Always reports data, so whether anything is actually written is decided inside Collect.
        /// </summary>
        public bool HaveDataAvailable(PackageContext context) { return true; }
        public string CollectorID { get { return collectorID; } }
        public StoreFrontCollector() { }

        public virtual bool CheckSFPrerequisites(ScoutUtils utils)
        {
            // True means collection must stop: this happens when the local machine check fails or
            // PowerShell is not installed.
            return !ScoutUtils.IsLocalMachineStoreFront() || !utils.isPSInstalled;
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            //Dictionary to track debugging information.
            var SFInformationDictionary = new Dictionary<string, object>();
            var doc = new XmlDocument();
            var utils = new ScoutUtils(context);
            if (CheckSFPrerequisites(utils))
            {
                context.Journal.AddMessage("StoreFrontCollector", "Terminating collection, StoreFront deployment not found or required components not installed.");
                return;
            }
            //Load Document
            var codeLoc = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The file is resolved relative to the executing assembly's folder, not the working
            // directory; a missing or malformed file throws out of Collect.
            doc.Load(Path.Combine(codeLoc, @"DataPointsConfiguration\StoreFrontDataPoints.xml"));
            //Loop Elements for sections we need to pull. Make sure Data Point is active!
            foreach (XmlElement ele in doc.DocumentElement.Cast<XmlElement>().Where(innerElement => innerElement.GetAttribute("DataPoint").Equals("TRUE")).ToList())
            {
                // Only direct children whose DataPoint attribute is exactly TRUE run, and the
                // comparison is case-sensitive. Each runs its inner text as a script in the shared
                // runspace, and clearing Commands first keeps the previous script from running
                // again.
                try
                {
                    //Clear out commands for the next DataPoint parse.
                    utils.posh.Commands.Clear();
                    //Add the command to the runspace
                    utils.posh.Commands.AddScript(ele.InnerText);
                    //Execute everything in the runspace
                    var results = utils.posh.Invoke().Select(psO => psO.BaseObject).ToList();
                    //Make sure we pulled at least one property out of the DataPoint
                    if (results.Any())
                    {
                        //Grab text attribute from the string
                        var answer = ele.Attributes["Text"].InnerText;
                        // Each result object is unwrapped to its BaseObject; a later data point
                        // with the same Text overwrites the earlier entry.
                        SFInformationDictionary[answer] = results.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    context.Journal.AddMessage("StoreFront", "Error Collecting " + ele.Attributes["Text"].InnerText + " " + ex.Message);
                    continue;
                }
            }

            // Nothing is written when no data point returned results.
            if (SFInformationDictionary.Any())
            {
                try
                {
                    packageWriter.WritePackage(ZipEntryName, JsonConvert.SerializeObject(SFInformationDictionary));
                }
                catch (Exception ex)
                {
                    context.Journal.AddMessage("StoreFront", "Error Writing results collection: " + ex.Message);
                }

            }
        }
    }
}
