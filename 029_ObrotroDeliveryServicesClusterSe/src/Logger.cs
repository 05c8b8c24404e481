namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System;
    using System.ComponentModel;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.ClusterService.Service.Properties;
    using CL = Obrotro.DeliveryServices.Logging.Common;

    /// <summary>
    /// The join service's tracer, and the event log entries its failures refer the administrator to.
    /// </summary>
    [LoggingConstantsClass]
    public static class Logger
    {
        [LoggingCategory("Cluster Join Service")]
        public const short LoggingCategory = 2600;

        private const short AuthorizationException = 1;
        private const short DetailsException = 2;
        private const short ConfirmException = 3;
        private const short CompleteException = 4;
        private const short JoinerSetupException = 5;
        private const short JoinerRemoveCertificateException = 6;
        private const short JoinerRemoveConfigurationException = 7;
        private const short AuthorizerRollbackException = 8;
        private const short AuthorizerTimeout = 9;

        private static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ClusterService.Service");

        [Localizable(false)]
        public static void TraceError(string msg, params object[] args)
        {
            Tracer.WriteError(msg, args);
        }

        [Localizable(false)]
        public static void TraceInfo(string msg, params object[] args)
        {
            Tracer.WriteInformation(msg, args);
        }

        [Localizable(false)]
        public static void TraceVerbose(string msg, params object[] args)
        {
            Tracer.WriteVerbose(msg, args);
        }

        [Localizable(false)]
        public static void TraceWarning(string msg, params object[] args)
        {
            Tracer.WriteWarning(msg, args);
        }

        /// <summary>
        /// Traces each member of a response.
        /// </summary>
        public static void DumpResponse(object response)
        {
            var members = response.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(response, null));
            TraceVerbose("[{0}] {1}", response.GetType().Name, string.Join(", ", members));
        }

        public static void LogAuthorizationException(Exception ex)
        {
            LogException(AuthorizationException, ex, Resources.AuthorizationException_LogMessage);
        }

        public static void LogDetailsException(Exception ex)
        {
            LogException(DetailsException, ex, Resources.DetailsException_LogMessage);
        }

        public static void LogConfirmException(Exception ex)
        {
            LogException(ConfirmException, ex, Resources.ConfirmException_LogMessage);
        }

        public static void LogCompleteException(Exception ex)
        {
            LogException(CompleteException, ex, Resources.CompleteException_LogMessage);
        }

        public static void LogJoinerSetupException(Exception ex)
        {
            LogException(JoinerSetupException, ex, Resources.JoinerSetupException_LogMessage);
        }

        public static void LogJoinerRemoveCertificateException(Exception ex)
        {
            LogException(JoinerRemoveCertificateException, ex, Resources.JoinerRemoveCertificateException_LogMessage);
        }

        public static void LogJoinerRemoveConfigurationException(Exception ex)
        {
            LogException(JoinerRemoveConfigurationException, ex, Resources.JoinerRemoveConfigurationException_LogMessage);
        }

        public static void LogAuthorizerRollbackException(Exception ex)
        {
            LogException(AuthorizerRollbackException, ex, Resources.AuthorizerRollbackException_LogMessage);
        }

        public static void LogAuthorizerTimeout()
        {
            CL.Logger.LogMessage(AuthorizerTimeout, LoggingCategory, CL.MessageType.Error, null, Resources.AuthorizerTimeout_LogMessage);
        }

        private static void LogException(short code, Exception exception, string msg)
        {
            CL.Logger.LogMessage(code, LoggingCategory, CL.MessageType.Exception, exception, msg);
        }
    }
}
