/*
 * Converts machine power-off requests and results between DTOs and MVC responses, in the same way
 * as the desktop assignment helpers. Results become XML bodies with the power-off content type,
 * except Unsupported, which becomes a 404 carrying the reason UnsupportedOperation.
 */
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public static class MachinePowerOffControllerUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// A null DTO gives null settings. Otherwise only the client name and address are copied.
        /// </summary>
        public static MachinePowerOffSettings ParseMachinePowerOffParameters(MachinePowerOffParametersDto powerOffParameters)
        {
            if (powerOffParameters == null)
            {
                return null;
            }

            var result = new MachinePowerOffSettings
            {
                ClientName = powerOffParameters.ClientName,
                ClientAddress = powerOffParameters.ClientAddress
            };
            return result;
        }

        /// <summary>
        /// A null result and any result type without a case both fall back to the same failed XML
        /// body, so neither case throws here.
        /// </summary>
        public static ActionResult ConvertToResult(Models.MachinePowerOffResult powerOffResult)
        {
            if (powerOffResult == null)
            {
                return CreateUnspecifiedError();
            }

            switch (powerOffResult.PowerOffResultType)
            {
                case Models.MachinePowerOffResult.ResultType.Unsupported:
                    return new HttpStatusActionResult(HttpStatusCode.NotFound) {ErrorReason = "UnsupportedOperation"};
                case Models.MachinePowerOffResult.ResultType.Success:
                    return new XmlResult
                    {
                        Data = MachinePowerOffResultDto.CreateSuccessfulPowerOffResult(),
                        ContentType = "application/vnd.obrotro.machinepoweroff+xml"
                    };
                case Models.MachinePowerOffResult.ResultType.Failed:
                    // Failed passes the model's ErrorId through unchanged. Success carries nothing
                    // beyond the fixed success DTO.
                    return new XmlResult
                    {
                        Data = MachinePowerOffResultDto.CreateFailedPowerOffResult(powerOffResult.ErrorId),
                        ContentType = "application/vnd.obrotro.machinepoweroff+xml"
                    };
                default:
                    Tracer.WriteError("Code error: unexpected power off result type: {0}", powerOffResult.PowerOffResultType);
                    return CreateUnspecifiedError();
            }
        }

        /// <summary>
        /// This is the shared fallback body: a failed power-off result with the error id
        /// "unspecified". It is used both for a null input and for an unexpected result type.
        /// </summary>
        private static XmlResult CreateUnspecifiedError()
        {
            return new XmlResult
            {
                Data = MachinePowerOffResultDto.CreateFailedPowerOffResult("unspecified"),
                ContentType = "application/vnd.obrotro.machinepoweroff+xml"
            };
        }
    }
}
