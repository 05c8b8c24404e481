/*
 * Serves the PNAgent configuration view and its DTD file. Config reads the PnaResourcesSection
 * from the service locator and fills ViewData with the store base URL, the logon method, the
 * Kerberos flag and the password-change settings. Each value is mapped to the string form the view
 * expects. The store base URL is computed once from the first request's context and cached in a
 * static field that all requests share.
 */
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.Web.Route;
using com.obrotro.wi.config;
using com.obrotro.wi.types;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    public class PnaConfigController : Controller
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// Null until the first Config call. After that it holds the cached URL, which may be an
        /// empty string, and it is never reset.
        /// </summary>
        private static string storeBaseUrl;

        public ActionResult Config()
        {
            var pnaSection = ServiceLocation.GetInstance<PnaResourcesSection>();

            ViewData[PnaConfigViewConstants.StoreBaseUrlId] = GetStoreBaseUrl();
            ViewData[PnaConfigViewConstants.LogonMethodId] = ToPnaConfigString(pnaSection.LogonMethod);
            ViewData[PnaConfigViewConstants.EnableKerberosId] = ToPnaConfigBoolString(pnaSection.KerberosEnabled);

            // The change-password URL is offered only when users may change expired passwords, the
            // logon method is prompt and a URL is configured. Otherwise this entry is absent from
            // ViewData.
            if (pnaSection.GetChangePasswordAllowedValue() == ChangePasswordAllowedValue.ExpiredOnly
                && pnaSection.LogonMethod == LogonMethodValue.prompt
                && !string.IsNullOrEmpty(pnaSection.ChangePasswordUrl))
            {
                ViewData[PnaConfigViewConstants.ChangePasswordUrlId] = pnaSection.ChangePasswordUrl;
            }

            ViewData[PnaConfigViewConstants.ChangePasswordAllowedId] = ToPnaConfigString(pnaSection.GetChangePasswordAllowedValue());

            ViewData[PnaConfigViewConstants.ChangePasswordMethodId] = ToPnaConfigString(pnaSection.GetChangePasswordMethodValue());

            return View();
        }

        private static string GetStoreBaseUrl() // note: no locks, just idempotent calcs, should be threadsafe
        {
            if (storeBaseUrl == null)
            {
                // Concurrent first callers may each compute a URL, but CompareExchange stores only
                // the first one while the field is still null. Every caller then returns that same
                // stored value.
                Interlocked.CompareExchange(ref storeBaseUrl,
                    CalculateStoreBaseUrl(), null);
            }
            return storeBaseUrl;
        }

        private static string CalculateStoreBaseUrl()
        {
            HttpContextBase currentContext = HttpContextBaseUtilities.Current;

            string hostBaseUrl = RoutingHelper.GetHostBaseUrl();
            string storeBaseUrl = RoutingHelper.ToRelativePath("/", currentContext);

            string result = hostBaseUrl == null || storeBaseUrl == null ? "" : 
                RoutingHelper.PathCombine(hostBaseUrl, storeBaseUrl).TrimEnd('/');

            return result;
        }

        private static string ToPnaConfigBoolString(bool value)
        {
            return value ? "true" : "false";
        }

        private static string ToPnaConfigString(LogonMethodValue logonMethod)
        {
            return logonMethod.ToString();
        }

        private static string ToPnaConfigString(ChangePasswordMethodValue changePasswordMethod)
        {
            // Unknown values fall back to the direct-only method with a warning, so the view
            // always receives one of the three PNA method names.
            switch (changePasswordMethod)
            {
                case ChangePasswordMethodValue.DirectOnly:
                    return PNAChangePasswordMethod.DIRECT_ONLY.ToString();
                case ChangePasswordMethodValue.Proxy:
                    return PNAChangePasswordMethod.PROXY.ToString();
                case ChangePasswordMethodValue.DirectWithFallback:
                    return PNAChangePasswordMethod.DIRECT_WITH_FALLBACK.ToString();
                default:
                    Tracer.WriteWarning("Unexpected ChangePasswordMethodValue: {0}, using Direct-Only instead", changePasswordMethod);
                    return PNAChangePasswordMethod.DIRECT_ONLY.ToString();
            }
        }

        private static string ToPnaConfigString(ChangePasswordAllowedValue changePasswordAllowed)
        {
            switch (changePasswordAllowed)
            {
                case ChangePasswordAllowedValue.Never:
                    return ConfigurationKeys.AllowUserPasswordChange_Never;
                case ChangePasswordAllowedValue.ExpiredOnly:
                    return ConfigurationKeys.AllowUserPasswordChange_ExpiredOnly;
                default:
                    Tracer.WriteWarning("Unexpected ChangePasswordAllowedValue: {0}, using Never instead", changePasswordAllowed);
                    return ConfigurationKeys.AllowUserPasswordChange_Never;
            }
        }

        public ActionResult PnAgentDtd()
        {
            return File(Server.MapPath("~/App_Data/PNAgent.dtd"), "application/xml-dtd; charset=UTF-8");
        }

    }
}
