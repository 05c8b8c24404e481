namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Xml;

    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// This step substitutes the names of Mac and Windows clients in the configuration file if they are specified in the registry properties.
    /// </summary>
    public class SetClientNamesStep : DeploymentStep
    {
        /// <summary>
        /// Deliver Services Property Key for Path to Mac Client
        /// </summary>
        public const string DS_MAC_CLIENT_PROPERTY_KEY = "WebReceiverMacClientPath";

        /// <summary>
        /// Deliver Services Property Key for Path to Windows Client
        /// </summary>
        public const string DS_WINDOWS_CLIENT_PROPERTY_KEY = "WebReceiverWindowsClientPath";

        /// <summary>
        /// Mac Client XML XPath
        /// </summary>
        public const string MAC_CLIENT_XPATH = "configuration/obrotro.deliveryservices/webReceiver/clientSettings/pluginAssistant/macOS";

        /// <summary>
        /// Windows Client XML XPath
        /// </summary>
        public const string WINDOWS_CLIENT_XPATH = "configuration/obrotro.deliveryservices/webReceiver/clientSettings/pluginAssistant/win32";

        /// <summary>
        /// Path attribute for these two nodes.
        /// </summary>
        public const string PATH_ATTRIBUTE = "path";

        /// <summary>
        /// Gets or sets the install folder.
        /// </summary>
        public string InstallFolder { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetClientNamesStep"/> class.
        /// </summary>
        /// <param name="installFolder">The install folder.</param>
        public SetClientNamesStep(string installFolder)
        {
            if (string.IsNullOrEmpty(installFolder))
            {
                throw new ArgumentNullException("installFolder");
            }

            InstallFolder = installFolder;
        }

        /// <summary>
        /// Applies the changes to the specified property bag.
        /// </summary>
        /// <param name="propertyBag">The property bag.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            string macClientRelativePath;
            string windowsClientRelativePath;
            GetClientPathsFromFramework(out macClientRelativePath, out windowsClientRelativePath);

            // Null and empty both count as not specified, so an empty registry property leaves the
            // config value unchanged.
            bool macClientRelativePathSpecified = !string.IsNullOrEmpty(macClientRelativePath);
            bool windowsClientRelativePathSpecified = !string.IsNullOrEmpty(windowsClientRelativePath);

            if (!macClientRelativePathSpecified && !windowsClientRelativePathSpecified)
            {
                Trace.WriteLine(
                    "SetConfigurationClientNamesFromDSPropertiesStep:Execute - nothing to do the Mac and Windows clients do not have alternative names specified.");
                // Returning here means web.config is neither opened nor rewritten when there is
                // nothing to change.
                return;
            }

            // Leading separators are trimmed too, so a UNC install folder would lose its "\\"
            // prefix.
            string configFilePath = InstallFolder.Trim('\\') + "\\" + "web.config";
            XmlDocument config = LoadXmlDocument(configFilePath);

            // substitute the name of the Mac client in the configuration file if it is specified in the registry property.
            if (macClientRelativePathSpecified)
            {
                // Paths are made relative to the "/clients" virtual directory, and backslashes
                // become URL slashes. For example, "mac\Receiver.dmg" becomes
                // "clients/mac/Receiver.dmg".
                string newMacClientPath = "clients/" + macClientRelativePath.Replace("\\", "/");
                UpdateXmlAttribute(config, MAC_CLIENT_XPATH, PATH_ATTRIBUTE, newMacClientPath);
            }

            // substitute the name of the Windows client in the configuration file if it is specified in the registry property.
            if (windowsClientRelativePathSpecified)
            {
                string newWindowsClientPath = "clients/" + windowsClientRelativePath.Replace("\\", "/");
                UpdateXmlAttribute(config, WINDOWS_CLIENT_XPATH, PATH_ATTRIBUTE, newWindowsClientPath);
            }

            // Both updates are applied in memory first, so a missing node throws before anything
            // is written and the file is left untouched.
            SaveXmlDocument(config, configFilePath);
        }

        /// <summary>
        /// Saves the XML document.
        /// </summary>
        /// <param name="config">The XML document to save.</param>
        /// <param name="configFilePath">The save path</param>
        public static void SaveXmlDocument(XmlDocument config, string configFilePath)
        {
            // FileMode.Create truncates the existing file. A failure part way through the write
            // can leave web.config partly written.
            using (Stream output = new FileStream(configFilePath, FileMode.Create))
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Encoding = Encoding.UTF8;
                // Setting NewLineHandling to None keeps line breaks inside text and attribute
                // values exactly as they were loaded.
                xmlWriterSettings.NewLineHandling = NewLineHandling.None;
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.NewLineChars = "\r\n";
                xmlWriterSettings.IndentChars = "  ";

                using (XmlWriter writer = XmlWriter.Create(output, xmlWriterSettings))
                {
                    config.Save(writer);                    
                }

                output.Flush();
                output.Close();
            }
        }

        /// <summary>
        /// Loads the XML document.
        /// </summary>
        /// <param name="configFilePath">The XML document path.</param>
        /// <returns>An instance of <see cref="XmlDocument"/>.</returns>
        public static XmlDocument LoadXmlDocument(string configFilePath)
        {
            XmlDocument doc = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(configFilePath))
            {
                doc.Load(reader);
                reader.Close();
            }

            return doc;
        }

        /// <summary>
        /// Updates the XML attribute.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="attributeXPath">The attribute X path.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="newAttributeValue">The new attribute value.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public static void UpdateXmlAttribute(XmlDocument config, string attributeXPath, string attributeName, string newAttributeValue)
        {
            // The XPath is evaluated from the document node, so it has to start at the root
            // element "configuration".
            XmlNode xmlNode = config.SelectSingleNode(attributeXPath);
            if (xmlNode == null)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep Could not find the attribute at XPath \"" + attributeXPath + "\"");
                // A missing node or attribute throws, so a config without these settings stops the
                // step rather than being extended.
                throw new ArgumentOutOfRangeException("attributeXPath");
            }

            if (xmlNode.Attributes == null)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep Node has not attributes for node at XPath \"" + attributeXPath + "\"");
                throw new ArgumentOutOfRangeException("attributeXPath");
            }

            XmlAttribute pathAttribute = xmlNode.Attributes[attributeName];
            if (pathAttribute == null)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep Node has no attribute \"" + attributeName + "\" for node at XPath \"" + attributeXPath + "\"");
                throw new ArgumentOutOfRangeException("attributeName");
            }

            // Only the existing attribute's value is replaced; no node or attribute is ever
            // created here.
            pathAttribute.InnerText = newAttributeValue;
        }

        // Looks in the registry for the client names.  If found the relative paths to the clients is returned otherwise null is returned and no clients are specified.
        private void GetClientPathsFromFramework(out string macClientRelativePath, out string windowsClientRelativePath)
        {
            DSRegistry registry = DSRegistry.GetRegistry();
            IFrameworkController framework = registry.FrameworkController;
            // Either property may come back null or empty; Execute treats that as nothing
            // specified for that client.
            macClientRelativePath = framework.GetFrameworkProperty(DS_MAC_CLIENT_PROPERTY_KEY);
            windowsClientRelativePath = framework.GetFrameworkProperty(DS_WINDOWS_CLIENT_PROPERTY_KEY);
        }
    }
}
