/*
 * Restarts the IIS application host helper service by stopping it and then starting it, waiting up
 * to one minute for each.
 */
namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Extensions methods for deployment
    /// </summary>
    public static class WebDeploymentExtensions
    {
        #region RESTART APP HOST HELPER SERVICE

        private const string ApplicationHostHelperServiceName = "AppHostSvc";

        /// <summary>
        /// Restarts the ApplicationHostHelperService
        /// </summary>
        public static void RestartApplicationHostHelperService()
        {
            // The service handle is disposed when the using block ends, even if stopping or
            // starting throws.
            using (var apphostSvc = ServiceUtilities.GetService(ApplicationHostHelperServiceName))
            {
                // The stop must finish before the start is issued; each call is given a one-minute
                // timeout.
                apphostSvc.ShutDownService(1.Minutes());
                apphostSvc.StartService(1.Minutes());
            }
        }

        #endregion
    }
}
