namespace Obrotro.DeliveryServices.ClusterService.Service.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The join service's status and log messages (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceMan ?? (resourceMan = new ResourceManager("Obrotro.DeliveryServices.ClusterService.Service.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string AddFailed_Error_StatusMessage
        {
            get { return ResourceManager.GetString("AddFailed_Error_StatusMessage", Culture); }
        }

        internal static string AuthorizerConfiguration_StatusMessage
        {
            get { return ResourceManager.GetString("AuthorizerConfiguration_StatusMessage", Culture); }
        }

        internal static string AuthorizerPasscode_StatusMessage
        {
            get { return ResourceManager.GetString("AuthorizerPasscode_StatusMessage", Culture); }
        }

        internal static string ClusterDetailsFetched_StatusMessage
        {
            get { return ResourceManager.GetString("ClusterDetailsFetched_StatusMessage", Culture); }
        }

        internal static string ExceptionInAuthorization_Error_StatusMessage
        {
            get { return ResourceManager.GetString("ExceptionInAuthorization_Error_StatusMessage", Culture); }
        }

        internal static string ExceptionInAuthorization_VersionMismatch_StatusMessage
        {
            get { return ResourceManager.GetString("ExceptionInAuthorization_VersionMismatch_StatusMessage", Culture); }
        }

        internal static string ExceptionInGetClusterDetails_Error_StatusMessage
        {
            get { return ResourceManager.GetString("ExceptionInGetClusterDetails_Error_StatusMessage", Culture); }
        }

        internal static string ExceptionInJoinerFailureConfirmation_Error_StatusMessage
        {
            get { return ResourceManager.GetString("ExceptionInJoinerFailureConfirmation_Error_StatusMessage", Culture); }
        }

        internal static string JoinFailedCleaningUp_StatusMessage
        {
            get { return ResourceManager.GetString("JoinFailedCleaningUp_StatusMessage", Culture); }
        }

        internal static string JoinFailedCleanup_Error_StatusMessage
        {
            get { return ResourceManager.GetString("JoinFailedCleanup_Error_StatusMessage", Culture); }
        }

        internal static string JoinFailedJoinerDuplicated_Error_StatusMessage
        {
            get { return ResourceManager.GetString("JoinFailedJoinerDuplicated_Error_StatusMessage", Culture); }
        }

        internal static string JoinFailedReferToAuthorizerEventLog_Error_StatusMessage
        {
            get { return ResourceManager.GetString("JoinFailedReferToAuthorizerEventLog_Error_StatusMessage", Culture); }
        }

        internal static string JoinFailedReferToJoinerEventLog_Error_StatusMessage
        {
            get { return ResourceManager.GetString("JoinFailedReferToJoinerEventLog_Error_StatusMessage", Culture); }
        }

        internal static string JoinInitiated_StatusMessage
        {
            get { return ResourceManager.GetString("JoinInitiated_StatusMessage", Culture); }
        }

        internal static string JoinerAdded_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerAdded_StatusMessage", Culture); }
        }

        internal static string JoinerAuthorized_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerAuthorized_StatusMessage", Culture); }
        }

        internal static string JoinerAuthorizing_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerAuthorizing_StatusMessage", Culture); }
        }

        internal static string JoinerConfiguration_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerConfiguration_StatusMessage", Culture); }
        }

        internal static string JoinerConfirmation_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerConfirmation_StatusMessage", Culture); }
        }

        internal static string JoinerDetails_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerDetails_StatusMessage", Culture); }
        }

        internal static string JoinerPasscodeExpired_Error_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerPasscodeExpired_Error_StatusMessage", Culture); }
        }

        internal static string JoinerPasscodeMismatch_1Attempt_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerPasscodeMismatch_1Attempt_StatusMessage", Culture); }
        }

        internal static string JoinerPasscodeMismatch_2Attempt_StatusMessage
        {
            get { return ResourceManager.GetString("JoinerPasscodeMismatch_2Attempt_StatusMessage", Culture); }
        }

        internal static string ServiceIdle_StatusMessage
        {
            get { return ResourceManager.GetString("ServiceIdle_StatusMessage", Culture); }
        }

        internal static string ServiceNotIdle_Error_StatusMessage
        {
            get { return ResourceManager.GetString("ServiceNotIdle_Error_StatusMessage", Culture); }
        }

        internal static string UnauthorizedRequest_Error_StatusMessage
        {
            get { return ResourceManager.GetString("UnauthorizedRequest_Error_StatusMessage", Culture); }
        }

        internal static string RemoteVersionIncompatible_Error
        {
            get { return ResourceManager.GetString("RemoteVersionIncompatible_Error", Culture); }
        }

        internal static string AuthorizationException_LogMessage
        {
            get { return ResourceManager.GetString("AuthorizationException_LogMessage", Culture); }
        }

        internal static string DetailsException_LogMessage
        {
            get { return ResourceManager.GetString("DetailsException_LogMessage", Culture); }
        }

        internal static string ConfirmException_LogMessage
        {
            get { return ResourceManager.GetString("ConfirmException_LogMessage", Culture); }
        }

        internal static string CompleteException_LogMessage
        {
            get { return ResourceManager.GetString("CompleteException_LogMessage", Culture); }
        }

        internal static string JoinerSetupException_LogMessage
        {
            get { return ResourceManager.GetString("JoinerSetupException_LogMessage", Culture); }
        }

        internal static string JoinerRemoveCertificateException_LogMessage
        {
            get { return ResourceManager.GetString("JoinerRemoveCertificateException_LogMessage", Culture); }
        }

        internal static string JoinerRemoveConfigurationException_LogMessage
        {
            get { return ResourceManager.GetString("JoinerRemoveConfigurationException_LogMessage", Culture); }
        }

        internal static string AuthorizerRollbackException_LogMessage
        {
            get { return ResourceManager.GetString("AuthorizerRollbackException_LogMessage", Culture); }
        }

        internal static string AuthorizerTimeout_LogMessage
        {
            get { return ResourceManager.GetString("AuthorizerTimeout_LogMessage", Culture); }
        }
    }
}
