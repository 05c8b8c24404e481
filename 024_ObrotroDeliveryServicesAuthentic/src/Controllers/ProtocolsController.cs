/*
 * Answers a POSTed request-token message with the protocol choices for getting a token, returned
 * as XML with status 300 Multiple Choices. A model binder reads the message from the XML body. The
 * choices come from the protocol choices manager found by service location, and the host base URL
 * passed to it comes from a delegate that Initialize sets.
 */
using System;
using System.Configuration;
using System.Net;
using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.Services.Helpers;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class ProtocolsController : BaseMvcController
    {
        private readonly IProtocolChoicesManager ChoicesManager;

        private readonly Tracer Tracer = AuthTracer.Tracer;
        public static readonly string DefaultAppStateKey = "ObneZoService:RelativeRequestTokenChoices";

        /// <summary>
        /// Supplies the host base URL for the choices call; Initialize overwrites it with
        /// RoutingHelper.GetHostBaseUrl, so a value assigned before Initialize does not survive.
        /// </summary>
        public Func<string> HostBaseUrlAccessor { get; set; }

        /// <summary>
        /// Throws ConfigurationErrorsException during construction when no choices manager is
        /// registered.
        /// </summary>
        public ProtocolsController()
        {
            ChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (ChoicesManager == null)
            {
                AuthTracer.Tracer.WriteError("Unable to locate the Protocol Choices Manager");
                throw (new ConfigurationErrorsException(Obrotro.DeliveryServices.Authentication.Services.Properties.Resources.NoProtocolChoicesManager));
            }
        }

        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // The base initialization runs first so the request context is set up before the URL
            // delegate is assigned.
            base.Initialize(requestContext);

            //Set the delegate for accessing the client URL
             HostBaseUrlAccessor = RoutingHelper.GetHostBaseUrl; 
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation, so markup-like content in the
        /// posted XML is not rejected by that check.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml" }, Order = 1)]
        [ControllerExceptionHandler(Order = 2)]
        public ActionResult Choices([ModelBinder(typeof(XmlPostedDataModelBinder))] RequestToken requestToken)
        {
            //Ensure that we were able to read the request token
            if (null == requestToken)
            {
                Tracer.WriteError("[ProtocolsController.Choices] Error deserializing RequestToken message, return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            //Get the choices
            try
            {
            
                // A null result is allowed: it is traced as zero choices and still returned with
                // status 300.
                RequestTokenChoices requestTokenChoices = ChoicesManager.GetProtocolChoices(requestToken, HostBaseUrlAccessor(),Request);
                
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[ProtocolsController.Choices] Sending RequestTokenChoices with {0} choices",
                        (requestTokenChoices != null) ? requestTokenChoices.Choices.Count : 0);
                }

                return new XmlResult
                {
                    Data = requestTokenChoices,
                    ContentType = @"application/vnd.obrotro.requesttokenchoices+xml",
                    StatusCode = HttpStatusCode.MultipleChoices
                };
            }
            catch (Exception ex)
            {
                // Any failure while getting or tracing the choices is logged to the event log and
                // answered with a bare 500 instead of being rethrown.
                AuthCoreLogger.RequestTokenChoicesFailed(ex);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
    }
}
