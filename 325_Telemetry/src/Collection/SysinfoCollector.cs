/*
 * Produces "sysinfo.json", a JSON object combining a UpmUid value read from an ini file with the
 * output of PowerShell scripts. The scripts come from the PowerShell collector in the data point
 * configuration. SetResultDict starts the dictionary, CollectDatapoint adds one key per data
 * point, and Collect writes the result. Each step journals its own exceptions, so one failing
 * source leaves the values from the others in place.
 */
namespace Telemetry.Collection
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Security.Principal;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Newtonsoft.Json;

    [Export(typeof(ICollector))]
    public class SysinfoCollector : ICollector
    {
        private const string VDAInstallDirRegKey = @"HKLM:Software\Obrotro\Obrotro Virtual Desktop Agent[InstallDir]";
        private const string UPMCEIPConfigIniPath = @"User Profile Manager\CEIP\CEIPConfig.ini";
        private static System.Web.Script.Serialization.JavaScriptSerializer _serializer;

        public string ZipEntryName
        {
            get { return "sysinfo.json"; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        public string CollectorID
        {
            get { return "sysinfo"; }
        }

        /// <summary>
        /// Collect additional data not in the datapoint configuration file.
        /// The additional data will be put into sysinfo.json
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private Dictionary<string, object> SetResultDict(PackageContext context)
        {
            var resultDict = new Dictionary<string, object>();
            // 1, Add UpmUid to resultDict
            try
            {
                // The ini path is the install directory read from the registry plus
                // UPMCEIPConfigIniPath. An empty directory or an empty UpmUid leaves the
                // dictionary without that key.
                string installDirPath = RegistryHelpers.GetString(VDAInstallDirRegKey);
                if (!string.IsNullOrEmpty(installDirPath))
                {
                    IniFile vdaIni = new IniFile(System.IO.Path.Combine(installDirPath, UPMCEIPConfigIniPath), ";"); // ';' is the comment delimiter used in ini file.
                    string upmUid = vdaIni.GetValue("Config", "UpmUid", "");
                    if (!string.IsNullOrEmpty(upmUid))
                    {
                        resultDict["UpmUid"] = upmUid;
                    }
                }
            }
            catch (Exception ex)
            {
                context.Journal.AddMessage(CollectorID, "An exception occurred while collecting UpmUid: " + ex.Message);
            }

            return resultDict;
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            // RootNode.Instance loads the configuration file on first use. GetCollector returns
            // null when no PowerShell collector is listed.
            Collector collectorConfig = RootNode.Instance.GetCollector(Collection.CollectorID.PowerShell);
            Dictionary<string, object> resultDict = SetResultDict(context);
            // With no PowerShell collector nothing is written, not even a UpmUid already found.
            if (collectorConfig != null)
            {
                foreach (DataPoint dataPoint in collectorConfig.DataPoints)
                {
                    // Data points run one after another. A later data point with the same
                    // OutputName, or one named UpmUid, replaces the earlier value.
                    CollectDatapoint(context, dataPoint, resultDict);
                }

                // if the resultDict is empty, don't put it to sysinfo.json
                if(resultDict.Any())
                {
                    packageWriter.WritePackage(ZipEntryName, Newtonsoft.Json.JsonConvert.SerializeObject(resultDict));
                }
            }
        }

        /// <summary>
        /// Runs the data point's "Command" parameter as a PowerShell script and turns each returned
        /// object into a dictionary of its property names and values. Example: a script returning
        /// two objects with Name and Id gives [{Name, Id}, {Name, Id}] under OutputName. A script
        /// with no output adds nothing. A missing Command parameter throws from GetParameter and is
        /// journaled.
        /// </summary>
        private void CollectDatapoint(PackageContext context, DataPoint dataPoint, Dictionary<string, object> resultDict)
        {
            try
            {
                context.Journal.AddMessage(CollectorID, "Start to collect datapoint " + dataPoint.OutputName);
                using (PowerShell powerShell = PowerShell.Create())
                {
                    // Specify the script
                    powerShell.Commands.AddScript(dataPoint.GetParameter("Command"));
                    // Invoke the script
                    System.Collections.ObjectModel.Collection<PSObject> psObjectCollection = powerShell.Invoke();
                    List<Dictionary<string, object>> properties = new List<Dictionary<string, object>>();
                    foreach (PSObject psObject in psObjectCollection)
                    {
                        Dictionary<string, object> property = new Dictionary<string, object>();
                        foreach (PSPropertyInfo psPropertyInfo in psObject.Properties)
                        {
                            // Values are stored as PowerShell returned them, so nested objects are
                            // left to JsonConvert when Collect serializes the dictionary.
                            property[psPropertyInfo.Name] = psPropertyInfo.Value;
                        }
                        properties.Add(property);
                    }

                    if (properties.Any())
                    {
                        resultDict[dataPoint.OutputName] = properties.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                // The null check lets the journal entry still be written when dataPoint itself was
                // null.
                string outputName = dataPoint == null ? "Unknown" : dataPoint.OutputName;
                context.Journal.AddMessage(CollectorID, "An exception occurred while collecting datapoint: {0}, Exception: {1}", outputName, e);
            }
        }

        public static System.Web.Script.Serialization.JavaScriptSerializer Serializer
        {
            get { return _serializer ?? (_serializer = new System.Web.Script.Serialization.JavaScriptSerializer()); }
        }
    }
}
