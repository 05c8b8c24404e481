/*
 * String error ids for PNA failures. A PnaErrorResult carrying one writes it to the DPErrorId
 * response header alongside DPError text, so these values are what clients receive.
 */
#pragma warning disable SA1600 // Elements should be documented
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
#pragma warning restore SA1600 // Elements should be documented
    public class PnaErrorIds
    {
        public const string ResourceUnavailableError = "ResourceUnavailable";

        public const string AppRemovedError = "AppRemoved";

        public const string SessionLimitError = "ActiveSessionLimitReached";

        public const string NoAvailableWorkstationError = "NoAvailableWorkstation";

        public const string WorkstationConnectionRefusedError = "WorkstationConnectionRefused";

        public const string WorkstationInMaintenanceError = "WorkstationInMaintenance";

        public const string OperationInProgressError = "OperationInProgress";

        /// <summary>
        /// This is the catch-all id used when any SmartAccess header failure is wrapped in
        /// PnaResourcesException.
        /// </summary>
        public const string CharlotteError = "CharlotteErrorOther";

        /// <summary>
        /// The remaining Charlotte ids name specific logon outcomes: bad, expired or must-change
        /// credentials, locked or disabled accounts, and invalid logon hours.
        /// </summary>
        public const string CharlotteErrorBadCredentials = "CharlotteErrorBadCredentials";

        public const string CharlotteErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";

        public const string CharlotteErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";

        public const string CharlotteErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";

        public const string CharlotteErrorAccountDisabled = "CharlotteErrorAccountDisabled";

        public const string CharlotteErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";
    }
}
