// The suite's own WCF client support (Obrotro.DeliveryServices.Wcf.Service), written from its callers:
// tells a call that failed on a closed named pipe (a recycled service), which is safe to retry.
namespace Obrotro.DeliveryServices.Wcf.Service.Helpers
{
    using System;
    using System.IO;
    using System.ServiceModel;

    public static class WcfServiceUtility
    {
        private const int ErrorBrokenPipe = 109;
        private const int ErrorNoData = 232;

        /// <summary>
        /// True when a pipe that was open has been closed by the other end (broken pipe, pipe being closed);
        /// an endpoint that can't be reached at all is no closed pipe.
        /// </summary>
        public static bool IsPipeClosedException(this CommunicationException exception)
        {
            if (exception == null || exception is EndpointNotFoundException)
            {
                return false;
            }
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                var pipeException = e as PipeException;
                if (pipeException != null && (pipeException.ErrorCode == ErrorBrokenPipe || pipeException.ErrorCode == ErrorNoData))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
