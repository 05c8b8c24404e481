/*
 * Gathers a machine's telemetry into a package by driving one ScoutUtils helper built from the
 * package context. Collect loads the data-point configuration XML from beside the assembly and
 * resolves the machine's FQDN from the context header. It then writes a manifest and a CSV of
 * computer and operating-system details. Last, it hands each top-level data point marked
 * DataPoint="TRUE" to DoCollect, in parallel when the context asks for it. Each stage journals its
 * own failures, and any other failure ends collection with one journal message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using System.Xml;
using System.Threading.Tasks;

namespace Telemetry.ScoutCollector
{
    [Export(typeof(ICollector))]
    public class MachineDataCollector : ICollector
    {
        /// <summary>
        /// Virtual so a derived collector can change how one data point is handled; the base
        /// version defers to ScoutUtils.DoCollect, which also walks the point's nested "p"
        /// children.
        /// </summary>
        public virtual void DoCollect(ScoutUtils util, String parentDir, XmlElement node, IPackageWriter packageWriter)
        {
            util.DoCollect(parentDir, node, packageWriter);
        }

        /// <summary>
        /// Scour for information on this Machine. Store them in files of several
        /// subdirectories.
        /// </summary>
        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            try
            {

                // Built without JSON export, so only CSV or text outputs are produced here; its
                // single PowerShell session serves every data point below.
                ScoutUtils util = new ScoutUtils(context);
                String parentDir = String.Empty;
                // Fills util.dataPoints, which the root-node query below reads; a load failure
                // reaches the outer catch and ends collection.
                util.LoadXmlDocument(Path.Combine(util.curpath, @"DataPointsConfiguration\MachineDataPoints.xml"));
                // Must run before CreateManifest and the CSV name below, since both read
                // machineFQDN; without the header value it stays "Local".
                util.AddFQDN();

                using (var output = new MemoryStream())
                {
                    util.CreateManifest(output);
                    // Rewinds because writing left the position at the end; CreateManifest's
                    // writer leaves the stream open, so it is still readable.
                    output.Seek(0, SeekOrigin.Begin);
                    packageWriter.WritePackage(@"Manifest.xml",
                        output);
                    context.Journal.AddMessage("Scout",
                      string.Format("Manifest Created."));
                }


                XmlElement rootNode = util.dataPoints.DocumentElement;
                // Recursively collect information from all children of the root.

                var dataPointNodes = from XmlElement innerElement in rootNode where innerElement.GetAttribute("DataPoint").Equals("TRUE") select innerElement;
                var dataPointList = dataPointNodes.ToList();

                //Adding Machine FQDN and cpu/os information
                try
                {
                    using (MemoryStream output3 = new MemoryStream())
                    {
                        using (StreamWriter writer = new StreamWriter(output3, new System.Text.UTF8Encoding(), 1024, true))
                        {
                            // Both queries request CSV, so each returns one string of header line
                            // and value line that WriteCollection joins side by side into a
                            // two-line CSV. Indexing [0] throws on an empty result, which the
                            // catch below journals.
                            Collection<System.Management.Automation.PSObject> outResults = util.ExecutePSScript("gwmi Win32_ComputerSystem |select Name, Domain, Manufacturer, Model", true);
                            Collection<System.Management.Automation.PSObject> outResults1 = util.ExecutePSScript("gwmi win32_operatingsystem |select Caption, Version, Buildnumber", true);
                            Collection<System.Management.Automation.PSObject> outResults2 = new Collection<System.Management.Automation.PSObject>();
                            outResults2.Add(outResults[0]);
                            outResults2.Add(outResults1[0]);
                            if (outResults2 != null)
                            {
                                util.WriteCollection(writer, outResults2);
                            }
                        }
                        // The writer was built with leaveOpen true, so disposing it flushed the
                        // text but left output3 open for this rewind and the package write.
                        output3.Seek(0, SeekOrigin.Begin);
                        packageWriter.WritePackage(parentDir + util.machineFQDN + ".csv", output3);

                    }
                }
                catch (Exception ex)
                {
                    context.Journal.AddMessage("MachineDataCollector",
                        "Error: while creating machine info csv " + ex);
                }

                // The parallel branch shares util across threads, with its PowerShell calls
                // serialized by a lock on the session. Each point's errors are caught inside the
                // lambda, so one failure does not abort Parallel.ForEach.
                if (context.isParallel)
                {
                    Parallel.ForEach(dataPointList, node =>
                    {
                        try
                        {
                            this.DoCollect(util, parentDir, node, packageWriter);
                        }
                        catch (Exception ex)
                        {
                            context.Journal.AddMessage("MachineDataCollector",
                                "An Error occured while parallel collection of Machine Data Point: " + ex.Message);
                        }
                    });
                }
                else
                {
                    foreach (XmlElement node in dataPointList)
                    {
                        try
                        {
                            this.DoCollect(util, parentDir, node, packageWriter);
                        }
                        catch (Exception ex)
                        {
                            context.Journal.AddMessage("MachineDataCollector",
                                "An Error occured while collecting Machine Data Point: " + ex.Message);
                        }
                    }
                }

                context.Journal.AddMessage("MachineDataCollector",
                        "completed collecting Machine information.");
            }
            catch (Exception ex)
            {
                context.Journal.AddMessage("MachineDataCollector",
                        "An Error occured while collecting Machine Info: " + ex.Message);
            }
        }

        public string ZipEntryName
        {
            get { return "Scout"; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        public string CollectorID
        {
            get { return "localdata"; }
        }
    }
}
