/*
 * Runs after an upgrade to carry pre-upgrade authentication and store settings into the current
 * config files. Execute looks up the roaming, authentication and store feature instances and loads
 * each current config. It also loads the pre-upgrade details through AccountsUpgradeUtilities,
 * lets AccountsUpgrade merge the two, and writes each result back to the live config location. The
 * authentication config is merged and saved before the store loop, and every store update receives
 * the same authDetails and roamingConfig.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public class AccountsUpdatePostActionStep : DeploymentStep
    {
        private IFrameworkController FrameworkController { get; set; }
        private Version OriginalVersion { get; set; }
        private WebFeatureInstance RoamingInstance { get; set; }
        private WebFeatureInstance AuthInstance { get; set; }
        private List<WebFeatureInstance> StoreInstances { get; set; }

        /// <summary>
        /// OriginalVersion is the version being upgraded from; it selects the per-version backup
        /// folder that holds each instance's pre-upgrade config.
        /// </summary>
        public AccountsUpdatePostActionStep(IFrameworkController frameworkController, Version originalVersion)
        {
            FrameworkController = frameworkController;
            OriginalVersion = originalVersion;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            RoamingInstance = AccountsUpgradeUtilities.GetRoamingInstance(FrameworkController);
            StoreInstances = AccountsUpgradeUtilities.GetStoreInstances(FrameworkController);
            AuthInstance = AccountsUpgradeUtilities.GetAuthInstance(FrameworkController);

            XmlDocument roamingConfig = AccountsUpgradeUtilities.GetCurrentConfig(this.RoamingInstance);
            XmlDocument authConfig = AccountsUpgradeUtilities.GetCurrentConfig(this.AuthInstance);
            var authDetails = AccountsUpgradeUtilities.GetAuthDetails(AuthInstance, OriginalVersion);

            AccountsUpgrade.UpdateAuthForRoamingPostUpgrade(authConfig, authDetails, roamingConfig);
            // Saving to ConfigLocation replaces the same file that GetCurrentConfig read, so the
            // merged document becomes the live authentication config.
            authConfig.Save(AuthInstance.FindConfigurableInstance().ConfigLocation);

            foreach (var storeInstance in StoreInstances)
            {
                // Each store pairs its own current config with its own pre-upgrade details; only
                // the auth and roaming inputs are shared across iterations.
                var newStoreConfig = AccountsUpgradeUtilities.GetCurrentConfig(storeInstance);
                var oldStoreDetails = AccountsUpgradeUtilities.GetStoreDetails(storeInstance, OriginalVersion);
                
                AccountsUpgrade.UpdateStoreForAccountsPostUpgrade(newStoreConfig, oldStoreDetails, authDetails, roamingConfig);
                newStoreConfig.Save(storeInstance.FindConfigurableInstance().ConfigLocation);
            }
        }
    }
}
