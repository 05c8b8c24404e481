/*
 * Health probe that returns one plain-text line of the form "<UTC timestamp> <entry count>
 * <elapsed>", where the count is the credential wallet's number of entries and the elapsed time
 * covers only that lookup. The count is 0 when no monitoring service is registered and -1 when
 * reading it throws, so the endpoint still answers in both cases.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Diagnostics;
using System.Text;
using System.Web.Mvc;
using System.Web.SessionState;
using Timer = System.Timers.Timer;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class ServiceMonitorController : BaseMvcController
    {
        public const string PlainTextContentType = "text/plain";
        private readonly ICredentialWalletMonitoring CredentialWalletMonitoring;

        /// <summary>
        /// Unlike the other controllers, this one does not throw during construction when the
        /// service is missing; it leaves the field null.
        /// </summary>
        public ServiceMonitorController()
        {
            CredentialWalletMonitoring = ServiceLocation.GetInstanceOrDefault<ICredentialWalletMonitoring>();
        }

        [AcceptVerbs(HttpVerbs.Get)]
        [ValidateInput(false)]
        [AcceptRequestContentTypes(new[] { PlainTextContentType }, AllowMissingContentType = true, Order = 1)]
        [ControllerExceptionHandler(Order = 2)]
        public ActionResult CredentialWalletMonitor()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            long entryCount;
            string payload;

            try
            {
                entryCount = CredentialWalletMonitoring != null ? CredentialWalletMonitoring.NumberOfEntries : 0;
            }
            catch (Exception ex)
            {
                AuthTracer.Tracer.WriteError("The Credential Wallet monitor throw the exception: {0}", ex);
                entryCount = -1;
            }
            
            stopwatch.Stop();

            const string format = "{0} {1} {2}";
            // The "o" format gives a round-trip ISO 8601 UTC timestamp, and the TimeSpan prints as
            // hh:mm:ss.fffffff, so a count of 42 read in 3.1 ms ends the line with "42
            // 00:00:00.0031000".
            payload = string.Format(format, SystemTime.Now.ToUniversalTime().ToString("o"), entryCount, stopwatch.Elapsed);

            AuthTracer.Tracer.WriteInformation("Credential Wallet monitor returned: {0}", payload);

            // UTF8Encoding(false) writes no byte order mark.
            return new ContentResult
            {
                Content = payload,
                ContentEncoding = new UTF8Encoding(false),
                ContentType = PlainTextContentType
            };
        }
    }
}
