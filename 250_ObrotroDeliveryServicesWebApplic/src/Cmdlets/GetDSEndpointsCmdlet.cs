/*
 * Implements Get-DSEndpoints, which finds a web application feature instance and lists the
 * endpoints its configuration defines, each with an absolute URL. The instance's own web.config is
 * opened and applied as a configuration override while the internal endpoints (from routes) and
 * the external endpoints (from the routing section) are read. Duplicate ids are reported and
 * removed, relative URLs are joined onto the framework's HostBaseUrl and the instance's virtual
 * path, and the result is written as PowerShell objects. Invalid routes and a missing routing
 * section produce warnings, not errors.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Management.Automation;
using System.Web.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.WebApplication.Installer.Cmdlets
{
    /// <summary>
    /// Gets the endpoints from an instance of the web application feature.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSEndpoints", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSEndpointsCmdlet : LocateWebApplicationBase
    {
        protected override void ProcessRecord()
        {
            // Unlike the add cmdlet, the trace here is described by the registry's log path.
            var logDescription = DSRegistry.GetRegistry().Path.LogPath;
            using (new CmdletTracer(logDescription, this))
            {
                try
                {
                    var featureInstance = FindFeatureInstance();
                    if (featureInstance == null)
                    {
                        throw new FeatureInstanceNotFoundException();
                    }
                    var webInstance = FindWebApplicationInstance(featureInstance);
                    if (webInstance == null)
                    {
                        throw new WebApplicationNotFoundException();
                    }

                    // When HostBaseUrl is not set, an empty string is used, so relative endpoints
                    // come out as paths such as "/app/svc" with no host.
                    string hostBaseUrl = FrameworkController.GetFrameworkProperty("HostBaseUrl") ?? string.Empty;
                    List<Endpoint> endpoints = GetEndpoints(webInstance, hostBaseUrl);
                    // WriteObject is given the whole list without enumeration, so the pipeline
                    // receives a single list object, not one object per endpoint.
                    WriteObject(ToPSObjects(endpoints));
                }
                catch (Exception ex)
                {
                    WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }

        private List<Endpoint> GetEndpoints(IWebApplicationInstance webInstance, string hostBaseUrl)
        {
            // Both sequences are materialised by ToList while the override is active, so every
            // configuration read made by the helpers sees this instance's web.config.
            using (new ConfigurationOverride(GetConfiguration(webInstance)))
            {
                var finalEndpoints = GetInternalEndpoints().Concat(GetExternalEndpoints()).ToList();

                // The ids are checked for repeats after internal and external endpoints are
                // concatenated, so an id defined in both sources is also caught. The warning lists
                // the repeated ids, separated by commas.
                var duplicates = finalEndpoints.Select(endpoint => endpoint.Id).Duplicates().ToList();
                if (duplicates.Any())
                {
                    string warn = string.Format("The result contain endpoint routes with duplicated ids: {0}", duplicates.ToArrayString(","));
                    WriteWarning(warn);
                    DSCmdletBase.TraceLine(warn);
                    finalEndpoints = finalEndpoints.DistinctPreservingOrder().ToList();
                }

                return finalEndpoints
                    .Select(endpointRoute => ConvertEndpoint(endpointRoute, hostBaseUrl, webInstance))
                    .ToList();
            }
        }

        private IEnumerable<EndpointRoute> GetExternalEndpoints()
        {
            // A null section covers three cases: the section is missing, it is not a
            // RoutingSection, or it failed to parse. In each case only the external endpoints are
            // dropped, and the internal ones are still returned.
            RoutingSection section = GetRoutingSection();
            if (section == null)
            {
                WriteWarning("Missing or invalid external endpoints configuration, ignoring external endpoints.");
                DSCmdletBase.TraceLine("Missing or invalid external endpoints configuration, ignoring external endpoints.");
                return Enumerable.Empty<EndpointRoute>();
            }

            return ExternalEndpointsHelper.GetExternalEndpoints(section);
        }

        private IEnumerable<EndpointRoute> GetInternalEndpoints()
        {
            InvalidEndpointsState invalidEndpointState;
            // Routes with an empty id, or with capabilities but no id, are left out of the result.
            // They are only counted, and the counts are surfaced as warnings.
            IEnumerable<EndpointRoute> internalEndpoints = InternalEndpointsHelper.GetInternalEndpoints(out invalidEndpointState, true);
            if (invalidEndpointState.EmptyEndpointCount > 0)
            {
                string warn = string.Format("{0} route(s) with empty endpoint ids, routes ignored.", invalidEndpointState.EmptyEndpointCount);
                WriteWarning(warn);
                System.Diagnostics.Trace.Write(warn);
            }

            if (invalidEndpointState.CapabilitiesWithoutEndpointCount > 0)
            {
                string warn = string.Format("{0} route(s) with capabilities but no endpoint id, routes ignored.", invalidEndpointState.CapabilitiesWithoutEndpointCount);
                WriteWarning(warn);
                DSCmdletBase.TraceLine(warn);
            }
            return internalEndpoints;
        }

        private static Endpoint ConvertEndpoint(EndpointRoute endpointRoute, string hostBaseUrl, IWebApplicationInstance webInstance)
        {
            return new Endpoint
                {
                    Id = endpointRoute.Id,
                    AbsoluteUrl = GetAbsoluteUrl(endpointRoute, hostBaseUrl, webInstance),
                    Capabilities = endpointRoute.Capabilities
                };
        }

        private static string GetAbsoluteUrl(EndpointRoute endpointRoute, string hostBaseUrl, IWebApplicationInstance webInstance)
        {
            // Absolute URLs are returned unchanged. For a relative URL, hostBaseUrl "base/",
            // virtual path "/app" and URL "svc" first combine to "/app/svc" and then to
            // "base/app/svc".
            return !endpointRoute.IsAbsoluteUrl
                ? PathCombine(hostBaseUrl, PathCombine(webInstance.VirtualPath, endpointRoute.Url))
                : endpointRoute.Url;
        }

        private static System.Configuration.Configuration GetConfiguration(IWebApplicationInstance webInstance)
        {
            var relativePath = webInstance.VirtualPath;
            // The site id is passed as the site name argument, and together with the virtual path
            // this selects which web.config is opened.
            var siteName = webInstance.SiteId.ToString();
            return WebConfigurationManager.OpenWebConfiguration(relativePath, siteName);
        }

        private static RoutingSection GetRoutingSection()
        {
            try
            {
                // Only ConfigurationErrorsException is turned into null; any other exception from
                // the lookup propagates to the catch block in ProcessRecord.
                var section = ConfigurationUtil.GetSection(RoutingSection.DefaultSectionName);
                return section as RoutingSection;
            }
            catch (ConfigurationErrorsException ex)
            {
                DSCmdletBase.TraceLine("Invalid routing section: {0}", ex);
                return null;
            }
        }

        public static List<PSObject> ToPSObjects(List<Endpoint> endpoints)
        {
            return endpoints.Select(endpoint => endpoint.ToPSObject()).ToList();
        }

        /// <summary>
        /// Leaves exactly one slash at the joint when both sides have one or neither does: "a/" +
        /// "/b" and "a" + "b" both give "a/b". With a slash on one side only, the strings are
        /// simply concatenated.
        /// </summary>
        private static string PathCombine(string path1, string path2)
        {
            if (path1.EndsWith("/") && path2.StartsWith("/"))
            {
                return path1 + path2.Substring(1);
            }
            if (!path1.EndsWith("/") && !path2.StartsWith("/"))
            {
                return path1 + "/" + path2;
            }
            return path1 + path2;
        }
    }
}
