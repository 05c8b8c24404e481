using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Web.Route
{
    public static class RoutingHelper
    {
        /// <summary>
        /// Gets the host base URL for redirects. Gets the HTTPS URL of the cloud customer's StoreFront domain if available, otherwise the host URL setting from local configuration.
        /// </summary>
        /// <returns>Host base URL</returns>
        public static string GetHostBaseUrl()
        {
            // Resolved on every call rather than cached, so the result follows whatever instance
            // ServiceLocation holds at the time.
            RoutingSettings settings = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();
            string hostUrl = settings?.HostBaseUrl;
            ICloudCustomer customerSettings = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            // A null RoutingSettings only matters here: with no customer either, the result is
            // null rather than an empty string.
            if (customerSettings == null)
            {
                return hostUrl;
            }
            return System.Uri.UriSchemeHttps + Uri.SchemeDelimiter + customerSettings.StoreFrontDomain;
        }

        /// <summary>
        /// Gets the service name (for the 'Service Routing' plugin)
        /// </summary>
        /// <returns>service name</returns>
        public static string GetServiceName()
        {
            RoutingSettings settings = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();
            if (settings == null)
            {
                return null;
            }
            return settings.ServiceName;
        }

        /// <summary>
        /// Converts the URL to the absolute path with the application path.
        /// The absolute path used in routing configuration needs this modification when the service
        /// in running under SubApplication in IIS.
        /// </summary>
        /// <param name="virtualPath">the absolute path for evaluation.</param>
        /// <returns>The relative path of the application</returns>
        /// <remarks>
        /// The virtual path must begin with slash ("/").
        /// <para>The ".."/"." are allowed characters in the virtual path but may not be handled in the GetApplicationPath().</para>
        /// </remarks>
        public static string ToRelativePath(string virtualPath)
        {
            return ToRelativePath(virtualPath, HttpContext.Current);
        }

        /// <summary>
        /// Converts the URL to the absolute path with the application path.
        /// The absolute path used in routing configuration needs this modification when the service
        /// in running under SubApplication in IIS.
        /// </summary>
        /// <param name="virtualPath">the absolute path for evaluation.</param>
        /// <param name="httpContext">http context wrapper</param>
        /// <returns>The relative path of the application</returns>
        /// <remarks>
        /// The virtual path must begin with slash ("/").
        /// <para>The ".."/"." are allowed characters in the virtual path but may not be handled in the GetApplicationPath().</para>
        /// </remarks>
        public static string ToRelativePath(string virtualPath, HttpContext httpContext)
        {
            // HttpContext.Current is null outside a request, which yields a null application path
            // and so the virtualPath taken as relative to the root.
            return ToRelativePath(virtualPath, () => GetApplicationPath(httpContext));
        }

        /// <summary>
        /// Converts the URL to the absolute path with the application path.
        /// The absolute path used in routing configuration needs this modification when the service
        /// in running under SubApplication in IIS.
        /// </summary>
        /// <param name="virtualPath">the absolute path for evaluation.</param>
        /// <param name="httpContext">http context wrapper</param>
        /// <returns>The relative path of the application</returns>
        /// <remarks>
        /// The virtual path must begin with slash ("/").
        /// <para>The ".."/"." are allowed characters in the virtual path but may not be handled in the GetApplicationPath().</para>
        /// </remarks>
        public static string ToRelativePath(string virtualPath, HttpContextBase httpContext)
        {
            return ToRelativePath(virtualPath, () => GetApplicationPath(httpContext));
        }

        /// <summary>
        /// Takes the application path as a delegate so the HttpContext and HttpContextBase
        /// overloads share one body; the context is read only after the null check on virtualPath.
        /// </summary>
        private static string ToRelativePath(string virtualPath, Func<string> applicationPathAccessor)
        {
            if (virtualPath == null)
            {
                throw new ArgumentNullException(nameof(virtualPath));
            }

            // Should be never null. Empty string indicates app is running in the root of the domain (url/...)
            string appPath = applicationPathAccessor() ?? string.Empty;

            // Combine app path and absolute route
            string relativePath = PathCombine(appPath, virtualPath);

            return relativePath;
        }

        /// <summary>
        /// Combines two paths
        /// </summary>
        /// <param name="path1">The first path</param>
        /// <param name="path2">The second path (with slash prefix)</param>
        public static string PathCombine(string path1, string path2)
        {
            // Neither argument is null-checked, so a null path1 or path2 throws a
            // NullReferenceException here.
            bool path1Slashed = path1.EndsWith("/", StringComparison.Ordinal);
            bool path2Slashed = path2.StartsWith("/", StringComparison.Ordinal);

            if (path1Slashed && path2Slashed)
            {
                // Both sides carry a slash, so one is dropped: "/app/" + "/orders" gives
                // "/app/orders".
                return path1 + path2.Substring(1); // combine w/o double-slash
            }

            if (!path1Slashed && !path2Slashed)
            {
                // Neither side carries a slash, so one is inserted: "app" + "orders" gives
                // "app/orders"; an empty path1 gives "/orders".
                return path1 + "/" + path2; // combine with slash
            }

            // Only one side carries the slash here, so plain concatenation yields exactly one; if
            // path2 itself starts with "//", the doubled slash passes through unchanged.
            return path1 + path2; // combine, consider double-slashed URl
        }

        /// <summary>
        /// Combines more than two paths
        /// </summary>
        /// <param name="path1">The first path</param>
        /// <param name="paths">The rest of paths, each one with slash prefix</param>
        public static string PathCombine(string path1, params string[] paths)
        {
            // Folds left to right, so "/app", "/a", "/b" becomes "/app/a/b"; an empty paths array
            // returns path1 unchanged.
            return paths.Aggregate(path1, PathCombine);
        }

        private static string GetApplicationPath(HttpContext httpContext)
        {
            // Returns null when there is no context; the caller treats that like an application at
            // the domain root.
            return httpContext?.Request.ApplicationPath;
        }

        private static string GetApplicationPath(HttpContextBase httpContext)
        {
            return httpContext?.Request.ApplicationPath;
        }
    }
}
