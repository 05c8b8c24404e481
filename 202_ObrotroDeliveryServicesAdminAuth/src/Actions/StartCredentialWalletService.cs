/*
 * Adds an admin action that starts the credential wallet Windows service when it is not already
 * running, then waits up to two minutes for it to reach Running. A timeout is logged as a warning
 * and any other exception is logged; neither is passed on to the caller. IsValid reports true when
 * the service lookup returns null or the service is in any state other than Running.
 */
using System;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    public class StartCredentialWalletService : ActionHandlerBase
    {
        public const string ActionId = "StartCredentialWallet";

        public StartCredentialWalletService() : base(ActionId, Resources.Start_Credential_Wallet_Service) { }

        public override void Execute(object parameter)
        {
            var service = ExplicitCommonExtension.GetCredentialWalletService();
            // Nothing to do when no service is found or it is already running.
            if (service == null || service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
            {
                return;
            }

            var maximumTimeToWaitForService = TimeSpan.FromMinutes(2);
            try
            {
                service.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException if the service is
                // not Running after two minutes; the first catch below handles that case.
                service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, maximumTimeToWaitForService);
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Logger.TraceWarning(string.Format(Resources.Failed_to_start_the_Credential_Wallet_within_the_timeout_Format, service.ServiceName, maximumTimeToWaitForService));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, Resources.Failed_to_start_the_Credential_Wallet);
            }
        }

        public override bool IsValid
        {
            get
            {
                var service = ExplicitCommonExtension.GetCredentialWalletService();
                // Reads the current status again on each access, so the result can change between
                // calls.
                return service == null || service.Status != System.ServiceProcess.ServiceControllerStatus.Running;
            }
        }
    }
}
