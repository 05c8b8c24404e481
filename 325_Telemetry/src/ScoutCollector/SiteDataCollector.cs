using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Xml;

namespace Telemetry.ScoutCollector
{
    /// <summary>
    /// The collector pack for site data.
    /// </summary>
    [Export(typeof(ICollector))]
    public class SiteDataCollector : ICollector
    {
        /// <summary>
        /// A flag to whether I support JS on Export
        /// </summary>
        public bool SupportJSOnExport { get; set; } = true;

        /// <summary>
        /// Checks whether the local machine is a Delivery Controller
        /// </summary>
        /// <returns>If local bool</returns>
        public  virtual bool IsLocalMachineDDC()
        {
            return ScoutUtils.IsLocalMachineDDC();
        }

        /// <summary>
        /// Returns a List of DataPoints from XML
        /// </summary>
        /// <param name="util">Scout Utils</param>
        /// <returns>List of data points from XML</returns>
        public virtual List<XmlElement> GetDataNodes(ScoutUtils util)
        {
            // Loads the data-point configuration into util.dataPoints, which the query below
            // reads, so this call must run first.
            util.LoadXmlDocument(Path.Combine(util.curpath, @"DataPointsConfiguration\SiteDataPoints.xml"));
            // Keeps only the direct children whose DataPoint attribute is exactly "TRUE"; the
            // match is case-sensitive, so "true" is skipped, and a missing attribute gives an
            // empty string and is skipped too.
            return util.dataPoints.DocumentElement
            .Cast<XmlElement>()
            .Where(innerElement => innerElement.GetAttribute("DataPoint").Equals("TRUE")).ToList();
        }

       

        /// <summary>
        /// A function which calls util.DoCollect
        /// </summary>
        /// <param name="util">Scout Utils</param>
        /// <param name="parentDir">The parentDirectory as string, suffixed with path of file</param>
        /// <param name="node">XML element for which the data collection to be performed</param>
        /// <param name="packageWriter">The Package writer, to whch the data is going to be written</param>
        public virtual void DoCollect(ScoutUtils util, string parentDir, XmlElement node, IPackageWriter packageWriter)
        {
            util.DoCollect(parentDir, node, packageWriter);
        }

        /// <summary>
        /// Collects the meta data about Site.
        /// </summary>
        /// <param name="packageWriter">PackageWriter</param>
        /// <param name="context">PackageContext</param>
        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            try
            {
                var util = new ScoutUtils(context, SupportJSOnExport);
                // Collection runs only on a Delivery Controller where util reports PowerShell as
                // installed; otherwise only a journal line is written and the package gets nothing
                // from this collector.
                if (!IsLocalMachineDDC() || !util.isPSInstalled)
                {
                    context.Journal.AddMessage("SiteDataCollector", "Exiting Site Collection, Either not controller machine or required components not installed.");
                    return;
                }

                // The snap-in is loaded before any data point is collected, because every
                // DoCollect call below shares this util.
                util.loadObrotroSnapin();

                var node = GetDataNodes(util);
                // Every data point is written relative to an empty parent directory.
                var parentDir = string.Empty;

                // In both branches a failing data point is journaled and skipped, so one bad point
                // never stops the others; the journal's AddMessage locks, so parallel workers can
                // log safely.
                if (context.isParallel)
                {
                    Parallel.ForEach(node, new Action<XmlElement>((element) =>
                    {
                        try
                        {
                            DoCollect(util, parentDir, element, packageWriter);
                        }
                        catch (Exception e)
                        {
                            context.Journal.AddMessage("SiteDataCollector", "An Error occured while parallel collection of Site Info Data Point: " + e.Message);
                        }
                    }));
                }
                else
                {
                    foreach (XmlElement element in node)
                    {
                        try
                        {
                            DoCollect(util, parentDir, element, packageWriter);
                        }
                        catch (Exception e)
                        {
                            context.Journal.AddMessage("SiteDataCollector", "An Error occured while collecting Site Info Data Point: " + e.Message);
                        }
                    }
                }

                context.Journal.AddMessage("SiteDataCollector", "completed collecting Site information.");
            }
            catch (Exception e)
            {
                // Catches failures outside the per-point loops, such as building util, loading the
                // snap-in or reading the configuration, so Collect never throws to its caller.
                context.Journal.AddMessage("SiteDataCollector", "An Error occured while collecting Site Info: " + e.Message);
            }
        }

        /// <summary>
        /// Gets the name of the zip entry the data is written to
        /// </summary>
        public string ZipEntryName { get => "Scout"; }

        /// <summary>
        /// A flag to whether to collect the scout metadata, Returns false if call is manual else true 
        /// </summary>
        /// <param name="context">Package context</param>
        /// <returns>Bool flag</returns>
        public bool HaveDataAvailable(PackageContext context)
        {
            // Throws if the context holds no "Reason" entry; a manual run returns false and so
            // skips this collector.
            if (context["Reason"].Equals("Manual"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the CollectorID
        /// </summary>
        public string CollectorID { get => "sitedata"; }
    }
}
