namespace Obrotro.DeliveryServices.InstallController.Controls
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Microsoft.Win32;

    /// <summary>
    /// Finds the authentication methods installed through the Authentication SDK: the feature classes of the
    /// installed framework file that carry PowerShell SDK files. They were built for the installed version.
    /// </summary>
    public static class DetectOutdatedAuthSDKMethods
    {
        private const string FrameworkControllerDataKey = @"HKEY_LOCAL_MACHINE\Software\Obrotro\DeliveryServices\FrameworkControllerData";
        private const string SdkClassNamesXpath = "/ds:framework/ds:features/ds:classes/ds:class[ds:powerShellSdkFiles//ds:file]/ds:name";

        /// <summary>The classes' names, separated by ", "; empty when there are none or no framework file.</summary>
        public static string GetInstalledAuthMethods(Action<string> tracer)
        {
            var directoryPath = Registry.GetValue(FrameworkControllerDataKey, "DirectoryPath", null) as string;
            var frameworkXmlFile = string.IsNullOrEmpty(directoryPath) ? null : Path.Combine(directoryPath, "framework.xml");
            if (frameworkXmlFile == null || !File.Exists(frameworkXmlFile))
            {
                tracer("[DetectOutdatedAuthSDKMethods::GetInstalledAuthMethods] No framework xml found");
                return string.Empty;
            }

            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(frameworkXmlFile);
            var namespaceManager = new XmlNamespaceManager(doc.NameTable);
            namespaceManager.AddNamespace("ds", "http://obrotro.com/delivery-services/2-0/framework/");
            var names = doc.SelectNodes(SdkClassNamesXpath, namespaceManager).Cast<XmlNode>().Select(node => node.InnerText).ToArray();
            tracer(string.Format("[DetectOutdatedAuthSDKMethods::GetInstalledAuthMethods] Found {0} SDK authentication methods", names.Length));
            return string.Join(", ", names);
        }
    }
}
