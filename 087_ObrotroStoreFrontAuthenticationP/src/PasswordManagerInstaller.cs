/*
 * Installs a password manager feature under the authentication service's root web application when
 * none exists yet, then sets the explicit authentication's account manager factory name and saves.
 * The install branch runs only when no child instance of the password manager feature type is
 * found. Saving happens on every successful call, even when the feature was already present.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Interfaces;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Authentication.PasswordManager.Properties;


namespace Obrotro.StoreFront.Authentication.PasswordManager
{
    public class PasswordManagerInstaller : InstallWebFeatureBase
    {
        private const string PasswordManagerName = "PasswordManager";
        private const string PasswordManagerAccSelfServiceName = "passwordManagerSelfServiceAccountManagement";

        public PasswordManagerInstaller(
            Obrotro.StoreFrontConfiguration.Interfaces.IFrameworkManagement management,
            StoreFront.ConfigurationManager.Interfaces.ICertificateManagement certificateManagement,
            StoreFront.ConfigurationManager.Interfaces.ISecurityGroupManagement securityGroupManagement) :
            base(management, certificateManagement, securityGroupManagement)
        {
        }
        public void AddPasswordManager(AuthenticationService authenticationService)
        {
            var root = GetRootWebApplicationInstance(authenticationService);

            // FirstOrDefault gives null when the root has no such child, which selects the install
            // branch.
            var passwordManagerInstance =
                FrameworkManagement.FrameworkController.GetChildInstancesOfClass(root, FeatureConstants.PasswordManagerFeatureType)
                    .FirstOrDefault();
            var webFeatureBase = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
            if (passwordManagerInstance == null)
            {
                FrameworkManagement.GetOrInstallClass(FeatureConstants.PasswordManagerFeatureType, PasswordManagerName);

                webFeatureBase.Add(FeatureConstants.PasswordManagerFeatureType, root);

                // Reload runs before the factory name is set and before Save, so both act on the
                // reloaded settings.
                authenticationService.Reload();
            }

            // Runs on every call, so repeated calls reapply the same name.
            ConfigureSelfServiceAccountManagerFactoryName(authenticationService, PasswordManagerAccSelfServiceName);

            authenticationService.Save();
        }

 
        /// <summary>
        /// Throws when no explicit authentication setting exists, so AddPasswordManager stops
        /// before Save.
        /// </summary>
        private void ConfigureSelfServiceAccountManagerFactoryName(AuthenticationService authenticationService, string name = null)
        {
            var explicitAuth = authenticationService.AuthenticationSettings.GetAuthenticationSetting<ExplicitAuthentication>();

            if (explicitAuth == null)
            {
                throw new Exception(Resources.ExplictConfigurationNotFound);
            }

            // A null name stores an empty string; calling without a name clears the factory name.
            explicitAuth.AccountManagerFactoryName = name ?? String.Empty;
        }
    }
}
