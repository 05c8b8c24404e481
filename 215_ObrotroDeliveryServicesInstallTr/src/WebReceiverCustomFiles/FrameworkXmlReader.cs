/*
 * Reads the installed instances recorded in framework.xml. The folder holding that file comes from
 * a registry value. The file is loaded into an XmlDocument, and XPath queries in the ds namespace
 * select instance elements by class id, one id for web receiver instances and another for protocol
 * transition service instances. Each matching element becomes a WebReceiverInstance or a
 * ProtocolTransitionServiceInstance when its required child values exist, and is skipped with a
 * warning otherwise. A missing registry value, a missing file or a load error gives an empty list
 * rather than an exception.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks.WebReceiverCustomFiles
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Cxmi.Common;
    using Cxmi.PowerShell;
    using Microsoft.Win32;

    public class FrameworkXmlReader
    {
        /// <summary>
        /// Registry key and value name that give the directory containing framework.xml.
        /// </summary>
        private const string RegistryControllerDataPath = "HKEY_LOCAL_MACHINE\\Software\\Obrotro\\DeliveryServices\\FrameworkControllerData";
        private const string RegistryDirectoryPathValueName = "DirectoryPath";
        /// <summary>
        /// Bound to the ds prefix used in every XPath expression here; elements in the file must be
        /// in this namespace to match.
        /// </summary>
        private const string XmlNamespace = "http://obrotro.com/delivery-services/2-0/framework/";
        /// <summary>
        /// XPath string comparison is exact, so the class text must be this lowercase form, with no
        /// surrounding whitespace, to match.
        /// </summary>
        private const string WebInstancePath = "/ds:framework/ds:features/ds:instances/ds:instance[./ds:class='d1f86b08-6a5e-4552-b773-ff7a84edd904']";
        private const string ProtocolTransitionServicePath = "/ds:framework/ds:features/ds:instances/ds:instance[./ds:class='d2ac8c84-ac1e-4c45-9cba-bd0a71e4dcb9']";

        public IList<WebReceiverInstance> GetReceiverWebInstances()
        {
            CxmiLog.Instance.Write(LogCategory.Info, "[FrameworkXmlReader::GetReceiverWebInstances] Checking for installed web applications");

            // The file is read fresh on every call; nothing is cached between the two public
            // readers.
            var xml = GetFrameworkXmlFile();
            if (xml == null)
            {
                CxmiLog.Instance.Write(LogCategory.Info, "[FrameworkXmlReader::GetReceiverWebInstances] Could not load framework xml returning empty list.");
                return new List<WebReceiverInstance>();
            }

            var webInstances = GetWebReceiverInstancesFromXml(xml);

            return webInstances;
        }

        public IList<ProtocolTransitionServiceInstance> GetProtocolTransitionServiceInstances()
        {
            CxmiLog.Instance.Write(LogCategory.Info, "[FrameworkXmlReader::GetProtocolTransitionServiceInstances] Checking for service instances.");

            var xml = GetFrameworkXmlFile();
            if (xml == null)
            {
                CxmiLog.Instance.Write(LogCategory.Info, "[FrameworkXmlReader::GetProtocolTransitionServiceInstances] Could not load framework xml returning empty list.");
                return new List<ProtocolTransitionServiceInstance>();
            }

            return GetProtocolTransitionServiceInstances(xml);
        }

        private XmlDocument GetFrameworkXmlFile()
        {
            string directoryPath;
            RegistryHelper.GetValue(RegistryControllerDataPath, RegistryDirectoryPathValueName, str => CxmiLog.Instance.Write(LogCategory.Info, str), out directoryPath);

            // A null or empty result from RegistryHelper is treated as a missing registry entry.
            if (string.IsNullOrEmpty(directoryPath))
            {
                CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetFrameworkXmlFile] No framework xml registry entry");
                return null;
            }

            // For a directory C:\Data, the file read is C:\Data\framework.xml.
            var path = Path.Combine(directoryPath, "framework.xml");

            if (!File.Exists(path))
            {
                CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetFrameworkXmlFile] No framework xml found at {0}", path);
                return null;
            }

            try
            {
                var xml = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched during Load.
                xml.XmlResolver = null;
                xml.Load(path);

                return xml;
            }
            catch (Exception ex)
            {
                // Parse or IO failures are logged and mapped to null, which the public readers
                // turn into an empty list.
                CxmiLog.Instance.Write(LogCategory.Error, "[FrameworkXmlReader::GetFrameworkXmlFile] Error loading framework xml at {0}: {1}", path, ex);
                return null;
            }
        }

        /// <summary>
        /// Public so a caller can pass an already loaded document. Each instance needs an id child
        /// and a DeployFolder data item. An instance with an id but no DeployFolder item is logged
        /// and skipped, and duplicate ids are not filtered.
        /// </summary>
        public IList<WebReceiverInstance> GetWebReceiverInstancesFromXml(XmlDocument xml)
        {
            var instances = new List<WebReceiverInstance>();

            // A new namespace manager per call maps ds to the framework namespace for the XPath
            // queries.
            var manager = new XmlNamespaceManager(xml.NameTable);
            manager.AddNamespace("ds", XmlNamespace);
            var detectedWebInstancesNodes = xml.SelectNodes(WebInstancePath, manager);

            if (detectedWebInstancesNodes != null)
            {
                foreach (XmlNode node in detectedWebInstancesNodes)
                {
                    var idNode = node.SelectSingleNode("./ds:id", manager);
                    // Finds the value of the data item whose name is exactly DeployFolder; if
                    // several match, SelectSingleNode takes the first in document order.
                    var deployFolderNode = node.SelectSingleNode("./ds:data/ds:item[./ds:name='DeployFolder']/ds:value", manager);

                    if (idNode == null)
                    {
                        CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetWebReceiverInstancesFromXml] Could not obtain an ID for an instance. DeployFolder is '{0}'. Skipping.", deployFolderNode == null ? "null" : deployFolderNode.InnerXml);
                        continue;
                    }

                    if (deployFolderNode == null)
                    {
                        CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetWebReceiverInstancesFromXml] Could not obtain DeployFolder for instance '{0}'. Skipping.", idNode.InnerXml);
                        continue;
                    }

                    instances.Add(new WebReceiverInstance()
                    {
                        DeployFolder = deployFolderNode.InnerXml,
                        Id = idNode.InnerXml
                    });
                }
            }

            // Logs the count and one ToString line per instance, each tab-indented on its own
            // line.
            CxmiLog.Instance.Write(LogCategory.Info, "[FrameworkXmlReader::GetWebReceiverInstancesFromXml] Found {0} WebReceiver instances:\r\n\t{1}", instances.Count, string.Join("\r\n\t", instances.Select(p => p.ToString()).ToArray()));
            return instances;
        }

        /// <summary>
        /// Same walk as for web instances, but ConfigLocation is also required, since
        /// ProtocolTransitionServiceHelper validates the file at that location.
        /// </summary>
        public IList<ProtocolTransitionServiceInstance> GetProtocolTransitionServiceInstances(XmlDocument xml)
        {
            var instances = new List<ProtocolTransitionServiceInstance>();

            var manager = new XmlNamespaceManager(xml.NameTable);
            manager.AddNamespace("ds", XmlNamespace);
            var detectedTransitionServiceNodes = xml.SelectNodes(ProtocolTransitionServicePath, manager);

            if (detectedTransitionServiceNodes != null)
            {
                foreach (XmlNode node in detectedTransitionServiceNodes)
                {
                    var idNode = node.SelectSingleNode("./ds:id", manager);
                    var deployFolderNode = node.SelectSingleNode("./ds:data/ds:item[./ds:name='DeployFolder']/ds:value", manager);
                    var configPathNode = node.SelectSingleNode("./ds:data/ds:item[./ds:name='ConfigLocation']/ds:value", manager);

                    if (idNode == null)
                    {
                        CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetProtocolTransitionServiceInstances] Could not obtain an ID for an instance. DeployFolder is '{0}'. Skipping.", deployFolderNode == null ? "null" : deployFolderNode.InnerXml);
                        continue;
                    }

                    if (deployFolderNode == null)
                    {
                        CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetProtocolTransitionServiceInstances] Could not obtain DeployFolder for instance '{0}'. Skipping.", idNode.InnerXml);
                        continue;
                    }

                    // Checked last, so an instance missing both DeployFolder and ConfigLocation is
                    // logged only for DeployFolder.
                    if (configPathNode == null)
                    {
                        CxmiLog.Instance.Write(LogCategory.Warning, "[FrameworkXmlReader::GetProtocolTransitionServiceInstances] Could not obtain ConfigLocation for instance '{0}'. Skipping.", idNode.InnerXml);
                        continue;
                    }

                    instances.Add(new ProtocolTransitionServiceInstance()
                    {
                        DeployFolder = deployFolderNode.InnerXml,
                        Id = idNode.InnerXml,
                        ConfigLocation = configPathNode.InnerXml
                    });
                }
            }

            CxmiLog.Instance.Write(LogCategory.Info, "[FrameworkXmlReader::GetProtocolTransitionServiceInstances] Found {0} Protocol Transition Service instances:\r\n\t{1}", instances.Count, string.Join("\r\n\t", instances.Select(p => p.ToString()).ToArray()));
            return instances;
        }
    }
}
