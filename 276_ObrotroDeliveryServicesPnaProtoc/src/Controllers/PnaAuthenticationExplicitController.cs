/*
 * Serves POSTed PNA change-password requests, which arrive as XML. The admin protocol model binder
 * turns the request body into a TRequestChangePassword, or into null when it cannot. The action
 * then hands the message, together with the injected ExplicitLogic, to a new
 * PnaAuthenticationLogic. On success it returns the response XML as UTF-8 text/xml. Any failure
 * becomes a PnaErrorResult, an HTTP 500 that carries the error id in a DPErrorId header when one
 * is set.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Controllers
{
    using System;
    using System.Text;
    using System.Web.Mvc;
    using System.Web.Security;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication.Adaptors;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
    using ChangePasswordResult = Obrotro.DeliveryServices.Authentication.Explicit.Interfaces.ChangePasswordResult;

    /// <summary>
    /// Controller that handles PNA change password requests.
    /// Input validation is disabled as the request body is an xml message.
    /// </summary>
    [ValidateInput(false)]
    public class PnaAuthenticationExplicitController : Controller, IExplicitLogicConsumer
    {
        /// <summary>
        /// Gets or sets the explicit logic.
        /// </summary>
        public IExplicit ExplicitLogic { get; set; }

        /// <summary>
        /// Change Password Action, performs change password logic.
        /// </summary>
        /// <param name="xmlMessage">
        /// The Marshalled Request object
        /// </param>
        /// <returns>
        /// ActionResult holding the change password response xml or an error.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)] 
        [ExplicitLogicConsumer]
        public ActionResult ChangePassword([ModelBinder(typeof(AdminProtocolXmlModelBinder))] AdminProtocol.TRequestChangePassword xmlMessage)
        {
            // The binder returns null when the body cannot be parsed or holds a different admin
            // protocol message. Either case is answered with the generic CharlotteError id.
            if (xmlMessage == null)
                return new PnaErrorResult { ErrorId = PnaAuthenticationLogic.CharlotteError};

            // If ExplicitLogic was never set, the PnaAuthenticationLogic constructor throws
            // ArgumentNullException, and the general handler below catches it.
            try
            { 
                PnaAuthenticationLogic logic = new PnaAuthenticationLogic(this.ExplicitLogic);
                string pnaResponse = logic.ChangePassword(xmlMessage);
                return PnaContent(pnaResponse);
            }
            catch (PnaAuthenticationException pex)
            {
                // Known failures pass their ErrorId into the response header. Here they are only
                // traced, not written to the event log.
                TraceHelper.Tracer.WriteError("PnaAuthenticationExplicitController: PnaAuthenticationException from change password {0}", pex);
                return new PnaErrorResult { ErrorId = pex.ErrorId};     
            }
            catch (Exception ex)
            {
                // Any other exception is logged, and the result gets no ErrorId, so the client
                // sees a bare 500 with no DPError headers.
                TraceHelper.Tracer.WriteError("PnaAuthenticationExplicitController: Exception from change password {0}", ex);
                LogHelper.ChangePasswordError(ex);
                return new PnaErrorResult();
            }
        }

        /// <summary>
        /// Wraps an already serialized XML string. The content type defaults to text/xml and the
        /// encoding is always UTF-8.
        /// </summary>
        private ActionResult PnaContent(string content, string contentType="text/xml")
        {
            var xmlActionResult = new PreSerializedXmlActionResult(content);
            xmlActionResult.ContentType = contentType;
            xmlActionResult.ContentEncoding = Encoding.UTF8;
            return xmlActionResult;
        }
    }
}
