/*
 * Serves the web client's cache manifest with ETag-based conditional responses. A request whose
 * path does not begin with the application path in exact case is permanently redirected to the
 * corrected path. When a cloud customer is registered, its style is fetched for the request host
 * and the ETag is a hash of the generated CSS; otherwise the manifest's own ETag is used. A
 * matching If-None-Match gets an empty 304, and any other request gets the manifest text with that
 * ETag and server-and-private caching.
 */
namespace Obrotro.Web.HttpHandlers
{
    using System;
    using System.Web;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.CloudServices.Interfaces;
    using Obrotro.Web.Proxy.Utilities;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System.Threading.Tasks;

    public class RfWebManifestHandler : HttpTaskAsyncHandler
    {
        private static readonly TraceSource SessTraceSource = new TraceSource("Obrotro.Web.Receiver.Session");

        /// <summary>
        /// Returning true lets ASP.NET reuse one instance for many requests.
        /// </summary>
        public override bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public override async Task ProcessRequestAsync(HttpContext context)
        {
            // Wraps the concrete context so the logic below runs against HttpContextBase.
            await this.ProcessRequestAsync(new HttpContextWrapper(context));
        }

        public async Task ProcessRequestAsync(HttpContextBase context)
        {
            string reqUrl = context.Request.Path;
            string appPath = context.Request.ApplicationPath;

            SessTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RfWebManifestHandler: reqUrl=" + reqUrl + ", appPath=" + appPath);

            // compat with legacy configs and any existing bookmarks
            // that might be out there. (no need to check for trailing slash: it just works)
            if (appPath != null)
            {
                // Takes as many leading characters as the application path has and compares them
                // ordinally, so with appPath "/Store" a path "/store/x.manifest" gives prologue
                // "/store" and redirects to "/Store/x.manifest".
                string prologue = reqUrl.Substring(0, appPath.Length);
                if (!prologue.Equals(appPath, StringComparison.Ordinal))
                {
                    string suggestion = appPath + reqUrl.Substring(appPath.Length);
                    SessTraceSource.TraceInformation("RfWebManifestHandler: redirecting to " + suggestion);
                    context.Response.RedirectPermanent(suggestion);
                    return;
                }
            }

            context.Response.ContentType = "text/cache-manifest";

            // With no header collection this is an empty string, and an absent header reads as
            // null from the collection's indexer.
            string eTagInRequest = context.Request.Headers != null ? context.Request.Headers["If-None-Match"] : string.Empty;

            Manifest manifest = ServiceLocation.GetInstance<Manifest>("manifestFile");

            this.CloudCustomerData = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            string eTag = string.Empty;

            if (manifest != null)
            {
                if (CloudCustomerData != null)
                {
                    ICloudCustomerClient cloudCustomerClient = ServiceLocation.GetInstance<ICloudCustomerClient>();
                    string domain = HttpContext.Current.Request.Url.DnsSafeHost;
                    // Fills CloudCustomerData for the host the request was addressed to, and its
                    // UserStyle is read only after this call completes.
                    await cloudCustomerClient.GetAsync(domain, CloudCustomerData, ServiceLocation.GetInstanceOrDefault<IFeatureCanary>());
                    ICloudUserStyle cloudStyle = CloudCustomerData.UserStyle;
                    string tailDynamicText = CloudUserStyleGenerator.GenerateCss(cloudStyle);
                    // Implementing the appropriate caching strategy for the Stream webpage.
                    eTag = Manifest.GetHashFromString("dynamicStyle" + tailDynamicText);
                }
                else
                {
                    eTag = manifest.ETag;
                }
            }

            if (eTagInRequest == eTag)
            {

                context.Response.ClearContent();
                context.Response.StatusCode = 304;
                context.Response.SuppressContent = true;

                return;
            }

            string retValue = string.Empty;

            if (manifest != null)
            {
                // The ETag is passed in only for cloud customers, and null is passed otherwise.
                retValue = manifest.ToString(CloudCustomerData != null ? eTag : null);
            }

            context.Response.Cache.SetETag(eTag);
            context.Response.Cache.SetCacheability(HttpCacheability.ServerAndPrivate);

            context.Response.Write(retValue);
        }

        public ICloudCustomer CloudCustomerData { get; set; }
    }
}
