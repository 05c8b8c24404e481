// Stand-in for Microsoft.Web.Administration.ServerManager (IIS): it reads the sites of an
// applicationHost.config, by default %windir%\system32\inetsrv\config\applicationHost.config.
// Where that file is missing (no IIS, as on Linux) there are no sites.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public partial class ServerManager : IDisposable
    {
        private readonly string applicationHostConfigurationPath;
        private SiteCollection sites;

        public ServerManager()
            : this(Path.Combine(Environment.GetEnvironmentVariable("windir") ?? string.Empty,
                "system32", "inetsrv", "config", "applicationHost.config"))
        {
        }

        public ServerManager(string applicationHostConfigurationPath)
        {
            this.applicationHostConfigurationPath = applicationHostConfigurationPath;
        }

        public SiteCollection Sites
        {
            get
            {
                if (sites == null)
                {
                    var siteElements = Document.Descendants("sites").Elements("site");
                    sites = new SiteCollection(siteElements.Select(element => new Site(element)));
                }
                return sites;
            }
        }

        public void Dispose()
        {
        }
    }
}
