/*
 * Serves a fixed anonymous claims principal as XML to GET requests that accept the vendor
 * claims-identity media type. The XML is built once, when the class is first initialized, and kept
 * in a static field. Every request returns that same string, or a 500 response if building it
 * failed and left the field null.
 */
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;

namespace Obrotro.DeliveryServices.AnonymousStore.Web
{
    [OutputCache(CacheProfile = "NoCache")]
    public class AnonymousTokenController : BaseMvcController
    {
        private static readonly Tracer tracer = TracerHelper.Tracer;

        /// <summary>
        /// This runs once per AppDomain, as part of type initialization. A failure is logged and
        /// stored as null rather than thrown, so the controller type still loads.
        /// </summary>
        private static readonly string anonymousClaimsPrincipalXml = ConstructSerializedAnonymousClaimsPrincipal();

        [AcceptVerbs(HttpVerbs.Get)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.claimsidentity+xml" }, Order = 1)]
        [ControllerExceptionHandler(Order = 2)]
        public ActionResult TokenValidation()
        {
            tracer.WriteVerbose("[AnonymousTokenController.TokenValidation]");

            // This check also catches an empty serialization, not only the null left by a failed
            // build.
            if (string.IsNullOrEmpty(anonymousClaimsPrincipalXml))
            {
                tracer.WriteError("[AnonymousTokenController.TokenValidation] No anonymous claims principal, unable to validate token." );
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            // The cached string is returned as it is, with no serialization per request.
            return new PreSerializedXmlActionResult { Content = anonymousClaimsPrincipalXml, ContentType = "application/vnd.obrotro.claimsidentity+xml" };
        }

        private static string ConstructSerializedAnonymousClaimsPrincipal()
        {
            try
            {
                var anonymousClaimsPrincipal = AnonymousClaimsPrincipalUtilities.CreateAnonymousClaimsPrincipal();
                return anonymousClaimsPrincipal.Xml;
            }
            catch (Exception e)
            {
                tracer.WriteError("Unable to construct or serialize anonymous claims principal: {0}", e);
                return null;
            }
        }
    }
}
