/*
 * Deploys and retracts a web receiver IIS application and stores its settings as strings in the
 * inherited Data dictionary, which backs SiteId, VirtualPath and ServiceFriendlyName. Deploy first
 * reloads and validates the site ID and virtual path, then resolves the install directory and
 * builds a WebApplicationDeployer. The deployer gets the ordered step list from GetDeploymentSteps
 * and executes it, after which the config location is recorded. Retract puts extra steps ahead of
 * the deployer's default retract steps and, afterwards, restarts the application's pool when the
 * activation service is running. PostDeployUpdate uses the recorded config location to generate
 * new HMAC keys when upgrading from older versions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Xml.XPath;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    /// <summary>
    /// Represents a WebReceiver deployment.
    /// </summary>
    public class WebReceiverInstance : ConfigurableFeatureInstanceBase, IWebApplicationInstance
    {
        /// <summary>
        /// Service name checked in Retract's finally block; the app pool is restarted only when
        /// this service exists and is neither stopped nor stop-pending.
        /// </summary>
        private const string WindowsActivationServiceProcessName = "WAS";

        /// <summary>
        /// Retract deletes this folder, which is the parent of both IconCacheFolder and
        /// TraceLogFolder.
        /// </summary>
        public const string AppDataFolder = "App_Data";

        /// <summary>
        /// Relative to the application root; CreateWebFolderStep strips any leading slashes and
        /// appends the path to the app folder with a backslash.
        /// </summary>
        public const string IconCacheFolder = "App_Data\\CtxsWebProxyIconCache";

        public const string TraceLogFolder = "App_Data\\TraceLogFiles";

        public const string ContribFolder = "contrib";

        /// <summary>
        /// Added under /configuration/system.webServer of web.config, but only on non-cloud servers
        /// at OS version 6.2 or later.
        /// </summary>
        private const string appInitializationConfig = @"
    <applicationInitialization>
      <add initializationPage=""/Home/Index"" />
    </applicationInitialization>";

        /// <summary>
        /// Added under /configuration/runtime only when the local server is a cloud server.
        /// </summary>
        private const string ngenReserveConfig = @"<NGenReserveForJumpStubs value=""10"" />";

        /// <summary>
        /// This is the policy all web apps use to figure out who can authenticate with the delegated authentication api
        /// </summary>
        private const string DelegatedAuthenticatorAccessGroup = "ObrotroDelegatedAuthenticatorUsers";

        private const string AppShortcutsHmacElementXPath = "//configuration/obrotro.deliveryservices/cryptography/hmac/add[@name='appShortcuts']";
        private const string RfWebGenericHmacElementXPath = "//configuration/obrotro.deliveryservices/cryptography/hmac/add[@name='rfWebGeneric']";
        private const string HmacKeyAttributeName = "key";

        /// <summary>
        /// The constructor only forwards to the base class, so SiteID and VirtualPath must already
        /// be present in the instance data.
        /// </summary>
        public WebReceiverInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Stored as a string under "SiteID" and parsed on every read, so a non-numeric stored
        /// value makes the getter throw.
        /// </summary>
        public long SiteId
        {
            get
            {
                return long.Parse(Data["SiteID"]);
            }
            set
            {
                Data["SiteID"] = value.ToString();
            }
        }

        /// <summary>
        /// No validation happens in the setter; Deploy and PopulateSiteData check the value with
        /// IsWellFormedVirtualPath.
        /// </summary>
        public string VirtualPath
        {
            get
            {
                return Data["VirtualPath"];
            }
            set
            {
                Data["VirtualPath"] = value;
            }
        }

        /// <summary>
        /// Note that the data key contains a space ("Friendly Name"), unlike the other keys.
        /// </summary>
        public string ServiceFriendlyName
        {
            get
            {
                return Data["Friendly Name"];
            }
            set
            {
                Data["Friendly Name"] = value;
            }
        }

        /// <summary>
        /// Deploy a new Web Proxy instance
        /// </summary>
        /// <param name="parent">The parent of this instance</param>
        /// <param name="data">Configuration data for this instance</param>
        /// <param name="isUpgrade">This is an in-place Upgrade operation</param>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            // This must run before anything else, because GetInstallPath and GetDeploymentSteps
            // read SiteId and VirtualPath.
            PopulateSiteData();
            if (!VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }

            try
            {
                IIISManager iisManager = IisManagerFactory.Create();

                // This check runs before any step is built, so nothing is changed on a server
                // where ASP.NET is not enabled.
                if (!iisManager.GetAspNetEnabled())
                {
                    throw new AspNetNotAvailableException();
                }

                // A missing ApplicationPool entry, or a null one, passes null to the deployer.
                string appPoolName = GetStringOrDefault(data.InstanceData, "ApplicationPool", null);

                // InstallFolder
                string targetDirectory = GetStringOrDefault(data.InstanceData, "Directory", GetInstallPath(iisManager));
                // The default argument is evaluated before the call, so GetInstallPath queries IIS
                // even when a Directory entry is supplied.
                if (!targetDirectory.IsFullLocalPath())
                {
                    throw new ArgumentOutOfRangeException("Directory", targetDirectory, string.Empty);
                }

                string documents = GetStringOrDefault(data.InstanceData, "DefaultDocuments", null);
                // The comma-separated list is split without trimming, so "default.aspx,
                // index.html" yields "default.aspx" and " index.html". An empty or missing value
                // gives null.
                string[] defaultDocuments = String.IsNullOrEmpty(documents) ? null : documents.Split(',');

                FeatureClass featureClass = FrameworkController.GetClass(ClassType);

                // The display name passed here is the same text as
                // Constants.WebReceiverEventSource.
                WebApplicationDeployer deployer = new WebApplicationDeployer(featureClass, iisManager, SiteId, VirtualPath, targetDirectory, appPoolName, "Obrotro Receiver for Web", null, defaultDocuments);

                // Set up the deployment steps
                deployer.Steps = GetDeploymentSteps(deployer);

                // Path, ConfigLocation, ConfigTypeName and IsDeployed are assigned only after
                // Execute returns, so a failed deployment leaves them unchanged.
                deployer.Execute();

                Path = targetDirectory;
                // PostDeployUpdate later reads this location to regenerate the HMAC keys.
                ConfigLocation = System.IO.Path.Combine(targetDirectory, "web.config");
                ConfigTypeName = FeatureConfigurationType.WebApplication.ToString();

                IsDeployed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("WebReceiverInstance:Deploy failed due to exception: " + ex);
                // A bare throw rethrows the exception with its original stack trace after it is
                // logged.
                throw;
            }
        }

        /// <summary>
        /// This method is virtual and returns the steps in the order they are added. Every step
        /// that edits web.config is added after CopyTemplateFilesStep, and the CreateWebFolderStep
        /// entries come after SetupWebApplicationStep, because they look up the application.
        /// </summary>
        public virtual List<DeploymentStep> GetDeploymentSteps(WebApplicationDeployer deployer)
        {
            List<DeploymentStep> steps = new List<DeploymentStep>();

            // If the deployer has no install folder, the IIS default file path for this site and
            // virtual path is used instead.
            string targetFullDirectory = String.IsNullOrEmpty(deployer.InstallFolder) ? deployer.IisManager.GetDefaultFilePath(deployer.IisManager.FindSite(SiteId), VirtualPath) : deployer.InstallFolder;

            // Setup the IIS application
            steps.Add(new SetupWebApplicationStep(SiteId, VirtualPath, deployer.IisManager, targetFullDirectory, deployer.DefaultDocuments));

            // This stays null when the default pool already exists on the ASP.NET 4 runtime. In
            // that case SetEventSourceStep receives null and the trace-folder grant step is
            // skipped.
            NTAccount effectiveUserAccount = null;

            // In the default-pool branch this is replaced by the default pool name, so later steps
            // always use the pool the app actually runs in.
            string appPoolName = deployer.AppPoolName;

            if (deployer.CreateDefaultAppPool)
            {
                // Use defaults
                appPoolName = AppPoolConstants.DEFAULT_APP_POOL_NAME;
                IAppPool defaultAppPool = deployer.IisManager.FindAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME);
                // An existing default pool is reused only if it runs on ASP.NET 4; otherwise a
                // step is queued to create it under the default account.
                if (defaultAppPool == null || !defaultAppPool.IsAspNet4Runtime())
                {
                    // Create a separate app pool for this feature.
                    NTAccount appPoolAccount = new NTAccount(AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT);
                    // Runs while the list is being built, before any step executes.
                    appPoolAccount.Verify();

                    steps.Add(new CreateAppPoolStep(
                        deployer.IisManager, 
                        AppPoolConstants.DEFAULT_APP_POOL_NAME, 
                        appPoolAccount, 
                        AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));

                    effectiveUserAccount = appPoolAccount;
                }
            }
            else
            {
                IAppPool appPool = deployer.IisManager.FindAppPool(deployer.AppPoolName);

                // make sure the app pool provided exists
                if (appPool == null)
                {
                    // A missing named pool stops the list from being built, so no step runs, and
                    // the exception carries the pool name.
                    throw new AppPoolNotFoundException {AppPoolName = deployer.AppPoolName};
                }

                // if the app pool provided doesn't use the ASP.NET 4 runtime, recreate it
                if (!appPool.IsAspNet4Runtime())
                {
                    // The pool is recreated under its existing name and account, but with the
                    // default password constant.
                    steps.Add(new CreateAppPoolStep(
                        deployer.IisManager, 
                        appPool.Name,
                        appPool.Account, 
                        AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));
                }

                appPool.Account.Verify();
                // A supplied pool always yields a non-null account, so the trace-folder grant step
                // is added in this branch.
                effectiveUserAccount = appPool.Account;
            }

            steps.Add(new SetAppPoolStep(SiteId, VirtualPath, deployer.IisManager, appPoolName));

            steps.Add(new SetASPNetWildcardMappingStep(SiteId, VirtualPath, deployer.IisManager));

            // Copy the template files into the target directory
            steps.Add(new CopyTemplateFilesStep(deployer.FeatureClass.DirectoryPath, deployer.FeatureClass.TemplateFiles, targetFullDirectory));

            // Set required security flags for IIS
            steps.Add(new SetIISAuthFlagsStep(SiteId, VirtualPath, deployer.IisManager, deployer.FeatureClass, TenantId));

            // Add the app pool identity to the delegated authenticator users group
            string appPoolUser = string.Format("IIS APPPOOL\\{0}", appPoolName);
            // For example, a pool named "ReceiverPool" gives the virtual account "IIS
            // APPPOOL\ReceiverPool".
            steps.Add(new AddBuiltinUsertoLocalGroupStep(appPoolUser, DelegatedAuthenticatorAccessGroup));

            // Prepare Event Logging
            steps.Add(new CreateEventSourceStep("Obrotro Delivery Services", Constants.WebReceiverEventSource));

            // May receive a null account; see effectiveUserAccount above.
            steps.Add(new SetEventSourceStep(effectiveUserAccount, targetFullDirectory, "web.config", Constants.WebReceiverEventSource, "obrotro.deliveryservices/windowsEventLogger"));

            // Both folders are created with write access for the app pool account. Retract removes
            // them through AppDataFolder.
            steps.Add(new CreateWebFolderStep(
                deployer.SiteId, deployer.VirtualPath, 
                deployer.IisManager, 
                IconCacheFolder, 
                true));

            steps.Add(new CreateWebFolderStep(
                deployer.SiteId, deployer.VirtualPath, 
                deployer.IisManager, 
                TraceLogFolder,
                true));

            // Paired with DestroyClientsFolderVirtualDirectoryStep in GetRetractSteps.
            steps.Add(new CreateClientsFolderVirtualDirectoryStep(deployer.SiteId, deployer.VirtualPath, deployer.IisManager));
            steps.Add(new SetClientNamesStep(deployer.InstallFolder));

            // Built from targetFullDirectory, so it points at the same directory the templates
            // were copied into.
            var webConfigFile = System.IO.Path.Combine(targetFullDirectory, "web.config");
            // Generate Crypto Keys
            steps.Add(
                new SetConfigurationAttributeToSecureRandomValueStep(
                    webConfigFile,
                    AppShortcutsHmacElementXPath,
                    HmacKeyAttributeName));

            // Each HMAC entry gets its own step, so the two keys are generated separately.
            steps.Add(
                new SetConfigurationAttributeToSecureRandomValueStep(
                    webConfigFile,
                    RfWebGenericHmacElementXPath,
                    HmacKeyAttributeName));

            // Only on non-cloud servers running Windows Server 2012 or later
            if (!ServerInfo.LocalServer.IsCloudServer)
            {
                // Version 6.2 corresponds to Windows Server 2012. For example, 6.1 is excluded,
                // while 6.3 and 10.0 are included.
                if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2) 
                    || Environment.OSVersion.Version.Major > 6)
                {
                    // Add the appInitialization configuration for the WebApp/Store to ensure that the app is fully loaded and has the key resources before the app responds to any requests.
                    steps.Add(new AddConfigurationStep(webConfigFile, "/configuration/system.webServer", appInitializationConfig));
                }
            }

            // Configure the app for fast startups
            // Dot not set performance settings in non cloud server. 
            if (ServerInfo.LocalServer.IsCloudServer)
            {
                // The two configuration additions are mutually exclusive: cloud servers get only
                // this one, and non-cloud servers can get only the appInitialization block.
                steps.Add(new AddConfigurationStep(webConfigFile, "/configuration/runtime", ngenReserveConfig));
            }

            // Configure application runtime performance
            steps.Add(new ConfigurePerformanceSettingsStep(webConfigFile));

            // Configure tracing path
            var path = SetCircularTracingFilenameStep.GetCircularTraceFilePath(GetApplicationName(VirtualPath));
            // The file name is based on the last segment of the virtual path; for example,
            // "/Receiver/Web" gives "Web", and "/" gives an empty name.
            Trace.WriteLine(string.Format("Adding step to set circular trace path to: {0}", path));
            steps.Add(new SetCircularTracingFilenameStep(webConfigFile, path));

            // Add user access to trace log
            if (effectiveUserAccount != null)
            {
                Trace.WriteLine(string.Format("Adding step to grant user {0} access to the tracing folder", effectiveUserAccount.Value));
                // Only added when an account was determined above.
                steps.Add(new GrantAccessToCircularTracingFolderStep(effectiveUserAccount));
            }

            return steps;
        }

        /// <summary>
        /// Retract a Feature
        /// </summary>
        /// <param name="isUpgrade">This is an in-place Upgrade operation</param>
        public override void Retract(bool isUpgrade)
        {
            // Declared outside the try so the finally block can read them.
            WebApplicationDeployer deployer = null;
            string appPoolName = null;
            try
            {
                Trace.WriteLine("WebReceiverInstance:Retract called.");
                IIISManager iisManager = IisManagerFactory.Create();
                FeatureClass featureClass = FrameworkController.GetClass(ClassType);

                // This overload also receives this instance and the Path recorded by Deploy.
                deployer = new WebApplicationDeployer(featureClass, this, iisManager, SiteId, VirtualPath, Path);

                // Find the application's app pool - if we found the application
                IWebApplication retractInstance = deployer.IisManager.FindApplication(SiteId, VirtualPath);

                // If the application is not found, appPoolName stays null, so no stop step is
                // inserted and the finally block does not restart a pool.
                if (retractInstance != null)
                {
                    appPoolName = retractInstance.AppPool;
                }

                // Set up the retract steps
                deployer.Steps = GetRetractSteps(deployer, appPoolName, isUpgrade);

                deployer.Execute();

                // Set only if every step succeeded; on failure the exception propagates and
                // IsDeployed keeps its previous value.
                IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("WebReceiverInstance:Retract failed due to exception: " + ex);
                throw;
            }
            finally
            {
                // Runs on both success and failure whenever a pool name was found, so the pool is
                // restarted even if a later step threw.
                if (deployer != null && appPoolName != null)
                {
                    // GetService may return null, which is checked on the next line; the using
                    // block disposes the controller.
                    using (var serviceController = ServiceUtilities.GetService(WindowsActivationServiceProcessName))
                    {
                        if (serviceController != null && serviceController.Status != ServiceControllerStatus.Stopped && serviceController.Status != ServiceControllerStatus.StopPending)
                        {
                            deployer.IisManager.StartApplicationPool(appPoolName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts extra steps at the front of the deployer's default retract steps; stepIndex
        /// keeps them in their listed order. With a pool found and not upgrading: stop pool, clear
        /// redirect, remove App_Data, destroy the clients virtual directory, then the defaults.
        /// With no pool while upgrading, only the last two come before the defaults.
        /// </summary>
        public virtual List<DeploymentStep> GetRetractSteps(WebApplicationDeployer deployer, string appPool, bool isUpgrade)
        {
            List<DeploymentStep> retractSteps = deployer.GetDefaultRetractSteps();

            int stepIndex = 0;
            if (appPool != null)
            {
                // don't attempt to stop the app pool if one wasn't found
                retractSteps.Insert(stepIndex++, new StopApplicationPoolStep(deployer));
            }

            if (!isUpgrade)
            {
                // Remove it only when not doing an upgrade
                retractSteps.Insert(stepIndex++, new ClearSiteRedirect(deployer.SiteId, deployer.VirtualPath, deployer.IisManager));
            }

            retractSteps.Insert(stepIndex++, new RemoveWebFolderStep(deployer, AppDataFolder));
            // This is the last insert, so stepIndex is not incremented.
            retractSteps.Insert(stepIndex, new DestroyClientsFolderVirtualDirectoryStep(deployer.SiteId, deployer.VirtualPath, deployer.IisManager));

            return retractSteps;
        }

        /// <summary>
        /// The exception's parameter name is HmacKeyAttributeName ("key") whichever key is missing.
        /// </summary>
        protected static void CheckContainsKey(IDictionary<string, string> data, string key)
        {
            if (!data.ContainsKey(key))
            {
                throw new ArgumentOutOfRangeException(HmacKeyAttributeName);
            }
        }

        protected static string GetStringOrDefault(IDictionary<string, string> data, string key, string defaultValue)
        {
            // Returns the default only when the key is absent or maps to null; an empty string is
            // returned as is.
            return data.ContainsKey(key) ? data[key] ?? defaultValue : defaultValue;
        }

        /// <summary>
        /// Reads the values back from Data through the property setters; for example, a stored
        /// SiteID of "007" is rewritten as "7".
        /// </summary>
        private void PopulateSiteData()
        {
            CheckContainsKey(Data, "SiteID");
            SiteId = long.Parse(Data["SiteID"]);

            CheckContainsKey(Data, "VirtualPath");
            VirtualPath = Data["VirtualPath"];

            if (!VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }
        }

        public override void PostDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            Version upgradeVersion1 = new Version("1.2.99.0");
            if (upgradingFrom <= upgradeVersion1)
            {
                //Before this version, the encryption key was statically checked in.  Generate new keys
                FeatureDeployment deployer = new FeatureDeployment
                {
                    Steps = new List<DeploymentStep>
                    {
                        new SetConfigurationAttributeToSecureRandomValueStep(
                            ConfigLocation,
                            AppShortcutsHmacElementXPath,
                            HmacKeyAttributeName)
                    }
                };
                
                deployer.Execute();
            }

            Version upgradeVersion2 = new Version("2.5.99.0");
            // Independent of the first check: upgrading from 1.0 regenerates both keys, from 2.0
            // only this one, and from 3.0 neither.
            if (upgradingFrom <= upgradeVersion2)
            {
                //Before this version, the encryption key was statically checked in.  Generate new keys
                FeatureDeployment deployer = new FeatureDeployment
                {
                    Steps = new List<DeploymentStep>
                    {
                        new SetConfigurationAttributeToSecureRandomValueStep(
                            ConfigLocation,
                            RfWebGenericHmacElementXPath,
                            HmacKeyAttributeName)
                    }
                };

                deployer.Execute();
            }
        } 

        /// <summary>
        /// Returns the last path segment. For example, "/a/b/" drops one trailing slash per
        /// recursive call and gives "b"; "abc" is returned unchanged; "//" reduces to "/" and gives
        /// an empty string.
        /// </summary>
        private static string GetApplicationName(string virtualPath)
        {
            // the root path has no application name
            if (String.IsNullOrEmpty(virtualPath) || virtualPath.Equals("/"))
            {
                return string.Empty;
            }

            var lastIndexOfSlash = virtualPath.LastIndexOf('/');

            // The virtual path could be some random string without any slashes
            if (lastIndexOfSlash == -1)
            {
                return virtualPath;
            }

            // If the slash is at the end, trim it and reevaluate
            if (lastIndexOfSlash == (virtualPath.Length - 1))
            {
                return GetApplicationName(virtualPath.Substring(0, virtualPath.Length - 1));
            }

            // return a substring without a preceding slash
            return virtualPath.Substring(lastIndexOfSlash + 1);
        }

        /// <summary>
        /// Finds the install path on disk for the given application and starting path.
        /// </summary>
        /// <returns></returns>
        private string GetInstallPath(IIISManager iisManager)
        {
            IWebSite site = iisManager.FindSite(SiteId);
            string pathOnDisk = iisManager.GetDefaultFilePath(site, VirtualPath);
            // GetFullPath turns the IIS path into an absolute path, for example resolving ".."
            // segments, so the caller's IsFullLocalPath check sees a normalized value.
            return System.IO.Path.GetFullPath(pathOnDisk);
        }
    }
}
