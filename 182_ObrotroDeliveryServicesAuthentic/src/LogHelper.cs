using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;

namespace Obrotro.DeliveryServices.Authentication.GallaVik
{
    internal static class LogHelper
    {
        /// <summary>
        /// Notes a gateway web service endpoint that failed and is skipped until its next usage time.
        /// </summary>
        public static void AGFailed(AGCommunicationException e, WebServiceEndpoint endpoint)
        {
            TraceHelper.Tracer.WriteWarning("{0} Skipped until {1:u}. {2}", e.Message, endpoint.NextUsageTime, e.InnerException);
        }
    }
}
