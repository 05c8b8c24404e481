// Stand-in for Microsoft.Web.Administration.ServerManager's configuration side (IIS): pools,
// applicationHost.config sections and a site's root web.config, edited as XML in memory and
// written back by CommitChanges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public partial class ServerManager
    {
        private XDocument document;
        private ApplicationPoolCollection applicationPools;
        private readonly Dictionary<string, XDocument> webConfigurations = new Dictionary<string, XDocument>();

        /// <summary>
        /// applicationHost.config, or an empty configuration where the file is missing.
        /// </summary>
        private XDocument Document
        {
            get
            {
                return document ?? (document = File.Exists(applicationHostConfigurationPath)
                    ? XDocument.Load(applicationHostConfigurationPath)
                    : new XDocument(new XElement("configuration")));
            }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get
            {
                if (applicationPools == null)
                {
                    var host = ConfigurationElement.Child(Document.Root, "system.applicationHost", true);
                    applicationPools = new ApplicationPoolCollection(ConfigurationElement.Child(host, "applicationPools", true));
                }
                return applicationPools;
            }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(Document.Root);
        }

        /// <summary>
        /// The web.config in the physical folder of the site's root application.
        /// </summary>
        public Configuration GetWebConfiguration(string siteName)
        {
            var site = Sites[siteName] ?? throw new ArgumentException("No site named " + siteName, nameof(siteName));
            var root = site.Applications.FirstOrDefault(application => application.Path == "/")?.VirtualDirectories.FirstOrDefault(directory => directory.Path == "/")
                       ?? throw new InvalidOperationException("Site " + siteName + " has no root virtual directory.");
            var path = Path.Combine(Environment.ExpandEnvironmentVariables(root.PhysicalPath), "web.config");
            XDocument webConfiguration;
            if (!webConfigurations.TryGetValue(path, out webConfiguration))
            {
                webConfiguration = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
                webConfigurations[path] = webConfiguration;
            }
            return new Configuration(webConfiguration.Root);
        }

        /// <summary>
        /// Writes back each configuration file this manager has opened.
        /// </summary>
        public void CommitChanges()
        {
            if (document != null)
            {
                document.Save(applicationHostConfigurationPath);
            }
            foreach (var webConfiguration in webConfigurations)
            {
                webConfiguration.Value.Save(webConfiguration.Key);
            }
        }
    }

    public partial class Site
    {
        private ApplicationCollection applications;

        internal XElement Element { get; }

        public ApplicationCollection Applications => applications ?? (applications = new ApplicationCollection(Element));

        public bool ServerAutoStart => (bool?)Element.Attribute("serverAutoStart") ?? true;
    }

    public partial class Binding
    {
        /// <summary>
        /// The host name part of "address:port:host".
        /// </summary>
        public string Host
        {
            get
            {
                var parts = (BindingInformation ?? string.Empty).Split(':');
                return parts.Length == 3 ? parts[2] : string.Empty;
            }
        }
    }
}
