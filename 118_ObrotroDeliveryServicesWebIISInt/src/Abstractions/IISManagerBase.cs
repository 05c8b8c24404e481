/*
 * Keeps the sites and app pools a concrete IIS manager has loaded and answers lookups against
 * them, leaving every server-facing operation abstract. Nothing here adds to WebSites or AppPools,
 * so FindSite, FindApplication, FindAppPool and the Sites and ApplicationPools properties see only
 * what a subclass has put there. FindApplication builds on FindSite and on
 * IsWellFormedVirtualPath. Static helpers give subclasses a host name, taken from server info or a
 * certificate's DNS name, and a base URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces.Properties;


namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{

    public abstract class IISManagerBase : IIISManager
    {
        protected const int AppPoolWorkerProcessStopRetryWaitTime = 10000;
        protected const int AppPoolStopRetryWaitTime = 10000;
        protected const int AppPoolStopRetryCount = 6;
        protected const string PathSeparator = "/";
        /// <summary>
        /// Formatted with a pool name, so a pool called Store gives the account name IIS
        /// APPPOOL\Store.
        /// </summary>
        protected const string ApplicationPoolIdentityFormat = @"IIS APPPOOL\{0}";

        /// <summary>
        /// Created once and never replaced; subclasses fill these lists in place, and Sites and
        /// ApplicationPools return these same instances rather than copies, so a caller's changes
        /// alter later lookups.
        /// </summary>
        protected readonly List<IWebSite> WebSites = new List<IWebSite>();
        protected readonly List<IAppPool> AppPools = new List<IAppPool>();

        protected IISManagerBase()
        {
        }

        public abstract void Reload();
        public abstract string GetDefaultFilePath(IWebSite site, string virtualPath);
        public abstract IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath);
        public abstract void DestroyApplication(IWebApplication application);
        public abstract IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password);
        public abstract void SetApplicationPool(IWebApplication application, IAppPool pool);
        public abstract void SetApplicationPoolRestartProperties(IAppPool pool, TimeSpan periodicRestartTime, TimeSpan[] periodicRestartSchedule);
        public abstract void StartApplicationPool(string pool);
        public abstract void StopApplicationPool(string pool);
        public abstract IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath,
            string diskPath);
        public abstract void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath);

        /// <summary>
        /// Returns the first site whose Id equals siteId, or null when no site matches.
        /// </summary>
        public virtual IWebSite FindSite(long siteId)
        {
            return WebSites.Find(webSite => webSite.Id == siteId);
        }

        public IList<IWebSite> Sites
        {
            get { return WebSites; }
        }

        public IList<IAppPool> ApplicationPools
        {
            get { return AppPools; }
        }

        /// <summary>
        /// Does nothing in this class; a subclass may override it.
        /// </summary>
        [Obsolete("This Method should not be used as it holds no significance in IIS7 and later.")]
        public virtual void SetAspNetWildcardMapping(IWebApplication application)
        {
        }

        /// <summary>
        /// Runs three checks before searching. An unknown site logs an error and returns null, a
        /// null or empty path throws ArgumentNullException, and a path failing
        /// IsWellFormedVirtualPath throws FormatException. The site check runs first, so an unknown
        /// site with a bad path still returns null rather than throwing.
        /// </summary>
        public virtual IWebApplication FindApplication(long siteId, string virtualPath)
        {
            var site = FindSite(siteId);
            if (site == null)
            {
                Diagnostics.IisTracer.Tracer.WriteError("No website found with id {0}.", siteId);
                return null;
            }

            if (string.IsNullOrEmpty(virtualPath))
            {
                Diagnostics.IisTracer.Tracer.WriteError("No website found with id {0}.", siteId);
                throw new ArgumentNullException("virtualPath");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new FormatException(string.Format(Resources.ExMsgIllFormedVirtualPath, virtualPath));
            }
                        
            // The match ignores case, so /Store finds an application stored as /store; the first
            // match wins, and null is returned with a warning when none matches.
            var application =
                site.Applications.FirstOrDefault(
                    app => virtualPath.Equals(app.VirtualPath, StringComparison.OrdinalIgnoreCase));
            if (application != null)
            {
                Diagnostics.IisTracer.Tracer.WriteVerbose("[FindApplication] Application found at \"{0}\" under site \"{1}\"", virtualPath, site.Name);
            }
            else
            {
                Diagnostics.IisTracer.Tracer.WriteWarning("[FindApplication] No application found at \"{0}\" under site \"{1}\"", virtualPath, site.Name);
            }
            return application;
        }

        /// <summary>
        /// Names compare ignoring case; the first match is returned, or null with a warning.
        /// </summary>
        public virtual IAppPool FindAppPool(string appPoolName)
        {
            Diagnostics.IisTracer.Tracer.WriteVerbose("[FindAppPool] Finding AppPool \"{0}\"", appPoolName);
            var appPool = AppPools.Find(ap => ap.Name.Equals(appPoolName, StringComparison.OrdinalIgnoreCase));
            if (appPool != null)
            {
                Diagnostics.IisTracer.Tracer.WriteVerbose("[FindAppPool] AppPool: '{0}' was found", appPoolName);
            }
            else
            {
                Diagnostics.IisTracer.Tracer.WriteWarning("[FindAppPool] AppPool: '{0}' was NOT found", appPoolName);
            }

            return appPool;
        }

        public abstract bool CheckIfVirtualPathIsFree(long siteId, string virtualPath);

        /// <summary>
        ///     Determines if ASP.NET should be enabled.
        /// </summary>
        /// <returns>True if ASP.NET 4.0 or later is installed. False otherwise.</returns>
        public abstract bool GetAspNetEnabled();

        public abstract void RemoveLocationPaths(IWebSite webSite, IList<string> paths);

        public abstract void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath);

        public abstract void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder,
            string applicationVirtualPath);

        public abstract string GetSiteRedirect(long siteId);
        public abstract void SetSiteRedirect(long siteId, string destination);

        /// <summary>
        /// Prefers the local server's Hostname and falls back to its MachineName when Hostname is
        /// null or empty.
        /// </summary>
        protected static string GetMachineHostName()
        {
            var serverInfo = ServerInfo.LocalServer;

            if (!string.IsNullOrEmpty(serverInfo.Hostname))
            {
                return serverInfo.Hostname;
            }

            return serverInfo.MachineName;
        }

        /// <summary>
        ///     Inspect the provided certificate to determine if a hostname for a site can be derived
        /// </summary>
        /// <param name="certificate">certificate to use</param>
        /// <returns>null if unable to derive otherwise the derived hostname</returns>
        protected static string GetHostnameDerivedFromCertificate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return null;
            }

            string serverHostName = GetMachineHostName();

            // Reads the DNS name from the certificate subject, not the issuer; an empty result
            // means no host name can be derived.
            string nameInfo = certificate.GetNameInfo(X509NameType.DnsName, false);

            if (string.IsNullOrEmpty(nameInfo))
            {
                Diagnostics.IisTracer.Tracer.WriteVerbose("Unable to derive a hostname from IIS certificate: Reason: No associated DNS name found");
                return null;
            }

            // The first label is the part that may hold a wildcard; the remaining labels are
            // appended after the server's own host name to form the candidate, so *.example.com on
            // server web01 gives web01.example.com.
            string[] nameInfoParts = nameInfo.Split('.');

            string hostName = nameInfoParts[0];

            var derivedHostName = new StringBuilder(serverHostName);

            for (int index = 1; index < nameInfoParts.Length; index++)
                derivedHostName.AppendFormat(".{0}", nameInfoParts[index]);

            // Without a wildcard in the first label, the certificate name is returned unchanged.
            int index1 = hostName.IndexOf("*", StringComparison.OrdinalIgnoreCase);
            if (index1 < 0)
                return nameInfo;

            // A leading wildcard matches when the server host ends with the rest of the label, and
            // a trailing one when it starts with it: *.example.com accepts any server host, and
            // web*.example.com accepts web01.
            char[] charsToTrim = { '*' };

            //check if wild char is in host name
            if ((index1 == 0 && serverHostName.EndsWith(hostName.TrimStart(charsToTrim), StringComparison.OrdinalIgnoreCase))
                ||
                (index1 == (hostName.Length - 1) && serverHostName.StartsWith(hostName.TrimEnd(charsToTrim), StringComparison.OrdinalIgnoreCase))
                )
                return derivedHostName.ToString();
            //check if wild char is inside the host name
            if ((index1 > 0) && (index1 < (hostName.Length - 1)))
            {
                //validate if only a single wild char is there
                string[] hostNameParts = hostName.Split('*');
                // A first label such as w*b*x splits into three parts, so it yields null.
                if (hostNameParts.Length > 2)
                {
                    Diagnostics.IisTracer.Tracer.WriteVerbose("Unable to derive a hostname from IIS certificate: Reason: DNS name has multiple wild chars. '{0}'", nameInfo);
                    return null;
                }
                // With one inner wildcard the server host must start with the text before it and
                // end with the text after it: w*1.corp.net matches web01 and gives web01.corp.net.
                if (serverHostName.StartsWith(hostNameParts[0], StringComparison.OrdinalIgnoreCase)
                    && serverHostName.EndsWith(hostNameParts[1], StringComparison.OrdinalIgnoreCase)
                    )
                    return derivedHostName.ToString();
            }

            return nameInfo;
        }

        protected static string GetBaseUrl(string protocol, string host, int bindingPort)
        {
            string hostName;

            try
            {
                var service = new Uri($"{protocol}{Uri.SchemeDelimiter}{host}:{bindingPort}");

                hostName = service.Authority;
            }
            catch (UriFormatException)
            {
                // When the parts do not form a valid URI, the host is used alone and the port is
                // dropped.
                hostName = host;
            }

            return $"{protocol}{Uri.SchemeDelimiter}{hostName}";
        }
    }
}
