/*
 * Turns desktop-assignment request and result objects into web-layer forms: an incoming DTO
 * becomes DesktopAssignmentSettings, and an assignment outcome becomes an MVC ActionResult.
 * Success and Failed outcomes become XML bodies with the assign-desktop content type, while an
 * Unsupported outcome becomes a bare 404.
 */
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public static class AssignDesktopControllerUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Copies only the client name and address. A null DTO gives null settings rather than an
        /// empty object, so callers must handle null.
        /// </summary>
        public static DesktopAssignmentSettings ParseAssignDesktopParameters(AssignDesktopParametersDto parameters)
        {
            if (parameters == null)
            {
                return null;
            }

            var result = new DesktopAssignmentSettings
            {
                ClientName = parameters.ClientName,
                ClientAddress = parameters.ClientAddress
            };
            return result;
        }

        /// <summary>
        /// Picks the response by result type. Success serialises the NetBIOS name and Failed
        /// serialises the error id, and both use the same content type.
        /// </summary>
        public static ActionResult ConvertToResult(DesktopAssignmentResult result)
        {
            switch (result.DesktopAssignmentResultType)
            {
                case DesktopAssignmentResultType.Unsupported:
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);
                case DesktopAssignmentResultType.Success:
                    return new XmlResult
                    {
                        Data = AssignDesktopResultDto.CreateSuccessfulResult(result.NetBiosName),
                        ContentType = "application/vnd.obrotro.assigndesktop+xml"
                    };
                case DesktopAssignmentResultType.Failed:
                    return new XmlResult
                    {
                        Data = AssignDesktopResultDto.CreateFailedResult(result.ErrorId),
                        ContentType = "application/vnd.obrotro.assigndesktop+xml"
                    };
                // A result type with no case here is traced as a code error and is still answered
                // as a failed XML result instead of throwing. The error id comes from a failed
                // result created with "unspecified".
                default:
                    Tracer.WriteError("Code error: unexpected assign desktop result type: {0}", result.DesktopAssignmentResultType);
                    var errorResult = DesktopAssignmentResult.CreateFailed("unspecified");
                    return new XmlResult
                    {
                        Data = AssignDesktopResultDto.CreateFailedResult(errorResult.ErrorId),
                        ContentType = "application/vnd.obrotro.assigndesktop+xml"
                    };
            }
        }
    }
}
