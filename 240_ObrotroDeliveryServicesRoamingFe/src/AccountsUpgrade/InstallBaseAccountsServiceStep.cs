/*
 * Prepares and runs the PowerShell command that installs the roaming feature at /Obrotro/Roaming
 * on the selected IIS site, passing the HTTPS setting and a certificate. The constructor reads the
 * administration install directory and site properties. It then picks the certificate whose
 * thumbprint matches the one configured for the first store and builds Install-DSRoamingFeature
 * with those values. The store thumbprint is read from the first certificate entry in that store's
 * current config. When that read yields null, the first certificate with a private key is used.
 * Execute reloads the framework controller before and after the command run so later steps see
 * registry changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    /// <summary>
    /// Installs the base accounts service under /Obrotro/Roaming using the site's HTTPS setting
    /// and the certificate the first store is configured with.
    /// </summary>
    public class InstallBaseAccountsServiceStep : DeploymentStep
    {
        #region Constants
        private const string RoamingVirtualPath = "/Obrotro/Roaming";
        /// <summary>
        /// XPath to the thumb attribute of the first add element under
        /// certificateManager/certificates; [1] is XPath's one-based first position.
        /// </summary>
        private const string StoreCertificatePath = "/configuration/obrotro.deliveryservices/certificateManager/certificates/add[1]/@thumb";
        #endregion

        #region Properties
        private Guid OldRoamingInstanceid { get; set; }
        private ICommandRunner CmdRunner { get; set; }
        private PowerShellCommandNoResultBase InstallDsRoamingCmd { get; set; }
        #endregion

        /// <summary>
        /// The passed id is stored in OldRoamingInstanceid.
        /// </summary>
        public InstallBaseAccountsServiceStep(Guid oldInstanceId)
        {
            this.OldRoamingInstanceid = oldInstanceId;

            Trace.WriteLine("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Creating new step");
            //get the admin installation directory
            string adminInstallationDir = StoreFrontRegistry.GetAdministrationProperty("InstallDir") as string;
            // Construction fails here when InstallDir is absent, before any certificate lookup.
            if (adminInstallationDir == null)
            {
                throw new Exception("Unable to locate Administration Console installation directory.");
            }

            IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
            string instanceId = frameworkController.GetFrameworkProperty("SelectedIISWebSiteId");
            string baseUrl = frameworkController.GetFrameworkProperty("HostBaseUrl");
            // A HostBaseUrl with the https scheme gives true; new Uri throws if the property is
            // null or not an absolute URI.
            bool useHttps = new Uri(baseUrl).Scheme == Uri.UriSchemeHttps;

            CertificateStoreBase certificateStore = new CertificateStoreBase();
            // GetStoreThumbPrint is evaluated inside the predicate, so the store config is
            // reloaded for each certificate with a thumbprint until one matches. string.Equals is
            // ordinal and case-sensitive, so the configured value must match the certificate's
            // thumbprint exactly.
            X509Certificate2 certificate = certificateStore.Certificates.FirstOrDefault(cert => cert.Thumbprint != null && cert.Thumbprint.Equals(GetStoreThumbPrint(frameworkController)));
            if (certificate == null)
            {
                Trace.WriteLine(string.Format("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Unable to find a suitable store certificate."));
                // With no matching certificate the constructor logs and returns early, so
                // CmdRunner and InstallDsRoamingCmd are not assigned.
                return;
            }
            Trace.WriteLine(string.Format("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Using certificate {0} - {1} for base instance.", certificate.FriendlyName, certificate.Thumbprint));
            
            // Both .psm1 module files are expected in the Cmdlets subfolder.
            adminInstallationDir = Path.Combine(adminInstallationDir, @"Cmdlets");

            CommandRunnerFactory factory = new CommandRunnerFactory();
            UtilsPowerShellModule m = new UtilsPowerShellModule(factory, Path.Combine(adminInstallationDir, "UtilsModule.psm1"));
            RoamingPowerShellModule rm = new RoamingPowerShellModule(factory, Path.Combine(adminInstallationDir, "RoamingRecordsModule.psm1"));
            this.CmdRunner = factory.Create(true);

            //preparing cmdlets
            var siteIdParameter = new Dictionary<string, object>
            {
                { "SiteId", instanceId },
                { "VirtualPath", RoamingVirtualPath },
                { "UseHttps", useHttps },
                { "Certificate", certificate }
            };
            // The certificate object itself, not its thumbprint, is passed as the Certificate
            // parameter.
            this.InstallDsRoamingCmd = new PowerShellCommandNoResultBase("Install-DSRoamingFeature", siteIdParameter);
        }

        /// <summary>
        /// Only the first store instance is consulted; with no store instances the result stays
        /// string.Empty.
        /// </summary>
        private string GetStoreThumbPrint(IFrameworkController frameworkController)
        {
            List<Framework.Web.Feature.Web.WebFeatureInstance> storeInstances = AccountsUpgradeUtilities.GetStoreInstances(frameworkController);
            string certificateThumbprint = string.Empty;
            if (storeInstances.Count > 0)
            {
                var storeWebConfig = AccountsUpgradeUtilities.GetCurrentConfig(storeInstances[0]);
                certificateThumbprint = storeWebConfig.SelectText(StoreCertificatePath);
                // Only a null result from SelectText triggers the fallback to the first
                // certificate that has a private key.
                if (certificateThumbprint == null)
                {
                    CertificateStoreBase certificateStore = new CertificateStoreBase();
                    X509Certificate2 certificate = certificateStore.Certificates.FirstOrDefault(cert => cert.HasPrivateKey);
                    if (certificate != null)
                    {
                        certificateThumbprint = certificate.Thumbprint;
                    }
                }
            }
            return certificateThumbprint;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RoamingFeatureInstance::InstallBaseAccountsServiceStep: Executing step");
            //make sure controller has the updated values
            var controller = DSRegistry.GetRegistry().FrameworkController;
            // Loading first makes the controller's values current before the cmdlet runs.
            controller.Load();

            this.CmdRunner.RunCommand(this.InstallDsRoamingCmd);

            //update our framework controller from registry incase cmdlets changed
            controller.Load();
            DSRegistry.GetRegistry().FrameworkController.Load();

            Trace.WriteLine("RoamingFeatureInstance::RoamingFeatureUpgrade: Completed default install of required Roaming components");
        }

        public override void RollBack()
        {
        }

        public override void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Names the module and points it at an explicit .psm1 path, which GetModulePath returns
        /// unchanged.
        /// </summary>
        public class UtilsPowerShellModule : PowerShellModule
        {
            public UtilsPowerShellModule(ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                Name = "UtilsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }

        /// <summary>
        /// Same pattern as UtilsPowerShellModule, for the roaming records module file.
        /// </summary>
        public class RoamingPowerShellModule : PowerShellModule
        {
            public RoamingPowerShellModule(ICommandRunnerFactory factory, string path)
                : base(factory)
            {
                Name = "RoamingRecordsModule";
                ModuleFile = path;
            }

            public override string GetModulePath()
            {
                return ModuleFile;
            }
        }
    }
}
