// Stand-in for Microsoft.Web.Administration's Application and VirtualDirectory (IIS): the
// <application> and <virtualDirectory> elements of a site in applicationHost.config.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class Application : ConfigurationElement
    {
        internal Application(XElement element) : base(element)
        {
            VirtualDirectories = new VirtualDirectoryCollection(element);
        }

        public string Path => (string)this["path"];

        /// <summary>
        /// The application's own pool, else the sites' applicationDefaults pool.
        /// </summary>
        public string ApplicationPoolName
        {
            get
            {
                return (string)this["applicationPool"]
                       ?? (string)Element.Parent?.Parent?.Element("applicationDefaults")?.Attribute("applicationPool")
                       ?? string.Empty;
            }
            set { this["applicationPool"] = value; }
        }

        public VirtualDirectoryCollection VirtualDirectories { get; }
    }

    public class ApplicationCollection : List<Application>
    {
        private readonly XElement site;

        internal ApplicationCollection(XElement site) : base(site.Elements("application").Select(element => new Application(element)))
        {
            this.site = site;
        }

        /// <summary>
        /// Adds an application with its root virtual directory.
        /// </summary>
        public Application Add(string path, string physicalPath)
        {
            var element = new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
            site.Add(element);
            var application = new Application(element);
            Add(application);
            return application;
        }

        public new void RemoveAt(int index)
        {
            this[index].Element.Remove();
            base.RemoveAt(index);
        }
    }

    public class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XElement element) : base(element)
        {
        }

        public string Path => (string)this["path"];

        public string PhysicalPath => (string)this["physicalPath"];
    }

    public class VirtualDirectoryCollection : List<VirtualDirectory>
    {
        private readonly XElement application;

        internal VirtualDirectoryCollection(XElement application)
            : base(application.Elements("virtualDirectory").Select(element => new VirtualDirectory(element)))
        {
            this.application = application;
        }

        public VirtualDirectory Add(string path, string physicalPath)
        {
            var element = new XElement("virtualDirectory", new XAttribute("path", path), new XAttribute("physicalPath", physicalPath));
            application.Add(element);
            var virtualDirectory = new VirtualDirectory(element);
            Add(virtualDirectory);
            return virtualDirectory;
        }

        public new bool Remove(VirtualDirectory virtualDirectory)
        {
            virtualDirectory.Element.Remove();
            return base.Remove(virtualDirectory);
        }
    }
}
