/*
 * Takes a posted message string, hands it to a located RadeService for parsing, and returns the
 * parser's response wrapped in a RadeResult. Empty input, and any exception from locating or
 * calling the service, produce a RadeErrorResult instead. Output caching is turned off through the
 * NoCache profile.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using com.obrotro.wing.rade;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.ResourcesCommon.Web;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    [OutputCache(CacheProfile = "NoCache")]
    public class RadeServiceController : BaseMvcController
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Request validation is disabled so the raw message body reaches the string model binder.
        /// The Order values fix when the encoding filter and error handler run relative to
        /// validation.
        /// </summary>
        [HttpPost]
        [ValidateInput(false, Order = 1)]
        [EncodingFilter(Order = 2)]
        [RadeErrorHandler(Order = 4)]
        public ActionResult RadeService([ModelBinder(typeof(StringPostedDataModelBinder))] string message)
        {
            Tracer.WriteVerbose("RadeService request: {0}", message);
            // A null and an empty message give the same error result, and the service is never
            // called.
            if (string.IsNullOrEmpty(message))
            {
                Tracer.WriteWarning("Empty or missing message posted to RadeService");
                return new RadeErrorResult();
            }

            try
            {
                var radeService = ServiceLocation.GetInstance<RadeService>();
                var response = radeService.parseRadeRequests(message);
                Tracer.WriteVerbose("RadeService response: {0}", response);
                return new RadeResult
                {
                    Message = response
                };
            }
            catch (Exception ex)
            {
                // Every exception type is mapped to the same error result, and only its message is
                // logged, not the stack trace.
                Tracer.WriteError("Unable to process rade message: {0}", ex.Message);
                return new RadeErrorResult();
            }
        }
    }
}
