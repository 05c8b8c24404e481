/*
 * Runs the Get-STFIISSitesInfo PowerShell command and turns its output into IISSite objects, each
 * with its applications and bindings, held in WebSites. ExtractResults expects each result to wrap
 * a typed IISSites collection and copies every site, application and binding field by field. A
 * second set of helpers reads the same fields by name from loosely typed PSObject members. It
 * parses ports and URLs, logs parse failures, and drops bindings whose protocol is neither HTTP
 * nor HTTPS.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using Certificate = Obrotro.DeliveryServices.Admin.Utils.Certificates.Certificate;
using IISSite = Obrotro.DeliveryServices.Admin.Utils.IIS.IISSite;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS
{
    [Localizable(false)]
    public class GetWebsitesCommand : PowerShellCommandWithResultsBase
    {
        public GetWebsitesCommand()
        {
            // The base class receives the cmdlet name here. WebSites starts empty, so reading it
            // before any results arrive gives an empty list, not null.
            CommandText = "Get-STFIISSitesInfo";
            WebSites = new List<IISSite>();
        }

        public IList<IISSite> WebSites { get; protected set; }

        /// <summary>
        /// Replaces WebSites with a new empty list. Even when results are present it adds nothing,
        /// so sites reach the list only through ExtractResults.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
            WebSites = new List<IISSite>();
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
        }

        /// <summary>
        /// Appends to WebSites without clearing it, so sites from repeated calls add up unless the
        /// list is reset first. The cast throws InvalidCastException if a result wraps any type
        /// other than IISSites.
        /// </summary>
        protected override void ExtractResults(Collection<PSObject> results)
        {
            foreach (PSObject r in results)
            {
                var sites = CreateSite((IISSites)r.BaseObject);
                foreach (var site in sites)
                {
                    WebSites.Add(site);
                }
            }
        }

        /// <summary>
        /// Copies each typed site's Name and Id and fills its Applications and Bindings from the
        /// helpers below. An empty IISSites gives an empty list.
        /// </summary>
        private IList<IISSite> CreateSite(IISSites sites)
        {
            var list = new List<IISSite>();
            foreach (Obrotro.StoreFront.Model.ReceiverForWeb.IISSite siteObj in sites)
            {
                var site = new IISSite { Name = siteObj.Name, Id = siteObj.Id };
                site.Applications.AddRange(ExtractApplications(siteObj.Applications));
                site.Bindings.AddRange(ExtractBinding(siteObj.Binding));
                list.Add(site);
            }
            return list;
        }
        private List<IISApplication> ExtractApplications(Collection<WebApplication> list)
        {
            var resList = new List<IISApplication>();
            foreach (WebApplication app in list)
            {
                resList.Add(new IISApplication { Name = app.Name, VirtualPath = app.VirtualPath, AppPool = app.AppPool, Folder = app.Folder});
            }
            return resList;
        }

        private List<IISBinding> ExtractBinding(Collection<WebSiteBinding> list)
        {
            var resList = new List<IISBinding>();
            foreach (WebSiteBinding bind in list)
            {
                // The typed path keeps every binding, including Unsupported protocols, unlike
                // CreateBinding on the PSObject path, and new Uri throws on a relative or
                // unparsable BaseUrl instead of logging.
                resList.Add(new IISBinding
                                {
                                    BaseUrl = new Uri(bind.BaseUrl),
                                    Port = (int)bind.Port,
                                    Host = bind.Host,
                                    Certificate = (bind.Certificate != null) ? new Certificate(bind.Certificate) : null,
                                    Protocol = ExtractProtocol(bind.Protocol)
                                });
            }
            return resList;
        }

        private Protocol ExtractProtocol(string protocol)
        {
            // Matching ignores case, so "Https" gives Protocol.HTTPS. "net.tcp" gives
            // Protocol.Unsupported.
            switch (protocol.ToLower())
            {
                case "http":
                    return Protocol.HTTP;
                case "https":
                    return Protocol.HTTPS;
                default:
                    return Protocol.Unsupported;
            }
        }

        /// <summary>
        /// Anything that is not an object array, null included, gives an empty list, and OfType
        /// skips array items that are not PSObject.
        /// </summary>
        private static IEnumerable<IISApplication> GetApplications(object applications)
        {
            var appList = new List<IISApplication>();
            var appsResults = applications as object[];
            if (appsResults != null)
            {
                appList.AddRange(appsResults.OfType<PSObject>().Select(CreateIISApplication));
            }

            return appList;
        }

        private static IISApplication CreateIISApplication(PSObject psObject)
        {
            return new IISApplication
                       {
                           VirtualPath = PowerShellObjectUtils.GetStringMemberValue(psObject, "VirtualPath"),
                           Name = PowerShellObjectUtils.GetStringMemberValue(psObject, "Name"),
                           AppPool = PowerShellObjectUtils.GetStringMemberValue(psObject, "AppPool"),
                           Folder = PowerShellObjectUtils.GetStringMemberValue(psObject, "Folder")
                       };
        }

        /// <summary>
        /// Works like GetApplications, except that CreateBinding returns null for unsupported
        /// protocols. The Where filter removes those nulls, leaving only HTTP and HTTPS bindings.
        /// </summary>
        private IEnumerable<IISBinding> GetBindings(object bindings)
        {
            var bindingList = new List<IISBinding>();
            var bindingResults = bindings as object[];
            if (bindingResults != null)
            {
                bindingList.AddRange(
                    bindingResults.OfType<PSObject>().Select(CreateBinding).Where(binding => binding != null));
            }

            return bindingList;
        }

        /// <summary>
        /// The protocol is checked first, so bindings that will be discarded skip URL, port and
        /// certificate parsing and their error logging.
        /// </summary>
        private IISBinding CreateBinding(PSObject psObject)
        {
            Protocol protocol = GetProtocol(psObject);
            if (protocol == Protocol.Unsupported)
            {
                return null;
            }

            var binding = new IISBinding
                                 {
                                     BaseUrl = GetBaseUrl(psObject),
                                     Host = PowerShellObjectUtils.GetStringMemberValue(psObject, "Host"),
                                     Port = GetPort(psObject),
                                     Protocol = protocol,
                                     Certificate = GetBindingCertificate(psObject)
                                 };
            return binding;
        }

        /// <summary>
        /// Only an X509Certificate2 member value is wrapped. Any other value, or none, gives null.
        /// </summary>
        private static Certificate GetBindingCertificate(PSObject psObject)
        {
            var cert = PowerShellObjectUtils.GetMemberValue(psObject, "Certificate") as X509Certificate2;
            if (cert != null)
            {
                return new Certificate(cert);
            }

            return null;
        }

        private static Uri GetBaseUrl(PSObject psObject)
        {
            string uriString = PowerShellObjectUtils.GetStringMemberValue(psObject, "BaseUrl");
            Uri result;
            bool success = Uri.TryCreate(uriString, UriKind.Absolute, out result);
            if (success)
            {
                return result;
            }

            Logger.TraceError("Error while parsing BaseUrl");
            return null;
        }

        private static int GetPort(PSObject psObject)
        {
            var portString = PowerShellObjectUtils.GetStringMemberValue(psObject, "Port");
            int port;
            // For example, "8080" gives 8080, while "abc" fails, logs an error and gives 0.
            bool success = Int32.TryParse(portString, out port);
            if (success)
            {
                return port;
            }

            Logger.TraceError("Error while parsing the port");
            return 0;
        }

        private static Protocol GetProtocol(PSObject psObject)
        {
            var protocolString = PowerShellObjectUtils.GetStringMemberValue(psObject, "Protocol");
            // Upper-casing before the exact Equals checks makes "http" and "Http" both map to
            // Protocol.HTTP.
            protocolString = protocolString.ToUpper();
            if (protocolString.Equals("HTTP"))
            {
                return Protocol.HTTP;
            }

            if (protocolString.Equals("HTTPS"))
            {
                return Protocol.HTTPS;
            }

            // Any other value, such as "net.tcp", lands here, and CreateBinding then drops that
            // binding.
            return Protocol.Unsupported;
        }
    }
}
