/*
 * Serves the web client HTML page from an in-memory file cache. Requests whose path does not begin
 * with the application path in exact case are permanently redirected to the application root. The
 * user agent decides an X-UA-Compatible header, and requiresActiveX is added for IE on non-ARM
 * Windows when the HTML5 client setting is Fallback or Off. The page hash serves as the ETag, and
 * a matching If-None-Match returns an empty 304 unless the Manifest query flag asks for the page
 * variant that references the cache manifest.
 */
using System;
using System.Diagnostics;
using System.Web;

using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.DeliveryServicesProxy;
using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;

namespace Obrotro.Web.HttpHandlers
{
    /// <summary>
    ///     Handles requests for the web client page and serves it from the memory cache.
    /// </summary>
    public class RfWebPageHandler : IHttpHandler
    {
        private static readonly TraceSource SessTraceSource = new TraceSource("Obrotro.Web.Receiver.Session");

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            this.ProcessRequest(new HttpContextWrapper(context));
        }

        public void ProcessRequest(HttpContextBase context)
        {
            string reqUrl = context.Request.Path;
            string appPath = context.Request.ApplicationPath;

            SessTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RfWebPageHandler: reqUrl=" + reqUrl + ", appPath=" + appPath);

            // compat with legacy configs and any existing bookmarks
            // that might be out there. (no need to check for trailing slash: it just works)
            if (appPath != null)
            {
                string prologue = reqUrl.Substring(0, appPath.Length);
                if (!prologue.Equals(appPath, StringComparison.Ordinal))
                {
                    // Redirect to appPath only, to avoid
                    // interpreting URL escape sequences (%F0 -> any char)
                    // and the UsageReportingModule inheriting those complications.
                    SessTraceSource.TraceInformation("RfWebPageHandler: redirecting to " + appPath);
                    context.Response.RedirectPermanent(appPath);
                    return;
                }
            }

            bool userAgentCheckForWindows = context.Request.UserAgent != null && context.Request.UserAgent.Contains("Windows");
            bool userAgentCheckForWindowsArm = userAgentCheckForWindows && context.Request.UserAgent.Contains("ARM");
            // Either MSIE or Trident in the user agent counts as Internet Explorer.
            bool userAgentCheckForIE = context.Request.UserAgent != null && (context.Request.UserAgent.Contains("MSIE") || context.Request.UserAgent.Contains("Trident"));

            bool useAppCache = false;
            try
            {
                // TryParse leaves the flag false when the parameter is missing or is not a
                // boolean, so only a value such as "true" selects the manifest variant.
                bool.TryParse(context.Request.QueryString["Manifest"], out useAppCache);
            }
            catch
            {
                // Nothing we can do about bad input
            }

            // The HTML5 plugin assistant setting is read as a string and compared below against
            // "Fallback" and "Off".
            string htmlSupport = ConfigLoader.Configuration.GetClientSettings().PluginAssistant.HTML5.Enabled;

            string compatibleMode = string.Empty;
            if (userAgentCheckForIE)
            {
                compatibleMode = "IE=10; IE=9; IE=8;";
            }

            if ((userAgentCheckForWindows && !userAgentCheckForWindowsArm) && userAgentCheckForIE)
            {
                if (htmlSupport == "Fallback" || htmlSupport == "Off")
                {
                    // For example, a Windows user agent with Trident and a setting of "Off" yields
                    // "IE=10; IE=9; IE=8;requiresActiveX=true;", while on ARM the IE modes are
                    // kept but ActiveX is not requested.
                    compatibleMode += "requiresActiveX=true;";
                }
            }

            if (compatibleMode != string.Empty)
            {
                context.Response.AddHeader("X-UA-Compatible", compatibleMode);
            }

            context.Response.ContentType = "text/html; charset=utf-8";

            string path = context.Request.PhysicalPath;

            string eTagInRequest = context.Request.Headers != null ? context.Request.Headers["If-None-Match"] : string.Empty;

            // Cache entries are keyed by the physical file path the request maps to.
            RfWebFileInfo fileInfo = ServiceLocation.GetInstance<FileCache>("fileCache").GetFileInfo(path);

            // Implementing the appropriate caching strategy for the Stream webpage.
            if (fileInfo.PageHash == eTagInRequest && !useAppCache)
            {
                context.Response.ClearContent();
                context.Response.StatusCode = 304;
                context.Response.SuppressContent = true;

                return;
            }

            context.Response.Cache.SetETag(fileInfo.PageHash);
            context.Response.Cache.SetCacheability(HttpCacheability.ServerAndPrivate);
            // Both variants are sent with the same ETag, and the flag only picks which stored
            // content is written.
            context.Response.Write(useAppCache ? fileInfo.PageContentWithManifest : fileInfo.PageContent);
        }
    }
}
