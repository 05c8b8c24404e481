/*
 * Builds ordered lists of deployment steps that install or remove an IIS web application for a
 * feature class. The constructors validate and record the site, virtual path, install folder, app
 * pool and event source choices. GetDefaultDeploymentSteps then resolves the install folder, picks
 * or creates an application pool, and appends steps for IIS settings, template files, event
 * logging, web.config edits and circular tracing. GetDefaultRetractSteps reads the same properties
 * to build the removal list. Building the deployment list writes InstallFolder and AppPoolName
 * back, so a later retract list sees the resolved values.
 */
namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

    public class WebApplicationDeployer : FeatureDeployment
    {

        /// <summary>
        /// Added under system.webServer only on non-cloud servers whose OS version is 6.2 or later;
        /// it names /endpoints/v1 as the initialization page.
        /// </summary>
        private const string appInitializationConfig =
@"
    <applicationInitialization>
      <add initializationPage=""/endpoints/v1"" />
    </applicationInitialization>";

        /// <summary>
        /// Added under /configuration/runtime only on cloud servers, so a deployment gets either
        /// this block or the initialization block, never both.
        /// </summary>
        private const string ngenReserveConfig =
            @"<NGenReserveForJumpStubs value=""10"" />";
        /// <summary>
        /// Set only by the constructor that takes an instance; otherwise it keeps its default
        /// value. It is handed to SetIISAuthFlagsStep.
        /// </summary>
        private readonly Guid tennantId;
        /// <summary>
        /// Chains with a null folder, pool, event source, host URL and default documents, so the
        /// event source is "WebApplication", the default pool is used and default documents are
        /// disabled; the deploy folder is assigned afterwards and replaces the null.
        /// </summary>
        public WebApplicationDeployer(FeatureClass featureClass, IFeatureInstance instance,
            IIISManager iisManager, long siteId, string virtualPath,
            string deployDir)
            : this(featureClass, iisManager, siteId, virtualPath, null, null, null, null, null)
        {
            Instance = instance;
            InstallFolder = deployDir;
            tennantId = instance.TenantId;
        }


        /// <summary>
        /// No instance and no install folder, so GetDefaultDeploymentSteps will ask IIS for the
        /// default file path of the site and virtual path.
        /// </summary>
        public WebApplicationDeployer(FeatureClass featureClass, IIISManager iisManager,
            long siteId, string virtualPath)
            : this(featureClass, iisManager, siteId, virtualPath, null, null, null, null, null)
        {
        }


        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="featureClass">The feture class to deploy the web app for</param>
        /// <param name="iisManager">The IIS manager to use</param>
        /// <param name="siteId">The Id of the web site</param>
        /// <param name="virtualPath">The virtual path of the web application</param>
        /// <param name="installFolder">The folder to install files to</param>
        /// <param name="optionalAppPoolName">The name of the desired application pool. It is optional</param>
        /// <param name="optionalEventSource">The name of the desired event source. It is optional</param>
        /// <param name="defaultDocuments"> The default documents for this web site. Use null to disable default documents. </param> 
        public WebApplicationDeployer(FeatureClass featureClass, IIISManager iisManager,
            long siteId, string virtualPath, string installFolder, string optionalAppPoolName,
            string optionalEventSource, string hostBaseUrl, IEnumerable<string> defaultDocuments)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            VirtualPath = virtualPath;
            SiteId = siteId;

            InstallFolder = installFolder;
            FeatureClass = featureClass;
            IisManager = iisManager;
            HostBaseUrl = hostBaseUrl;
            // A null or empty event source falls back to "WebApplication".
            if (!string.IsNullOrEmpty(optionalEventSource))
            {
                EventSourceName = optionalEventSource;
            }
            else
            {
                EventSourceName = "WebApplication";
            }

            // Naming a pool means it must already exist when steps are built; without one, the
            // shared default pool is used or created.
            CreateDefaultAppPool = true;
            if (!string.IsNullOrEmpty(optionalAppPoolName))
            {
                AppPoolName = optionalAppPoolName;
                CreateDefaultAppPool = false;
            }

            DefaultDocuments = defaultDocuments;

            Trace.WriteLine(string.Format("[WebApplicationDeployer] FeatureClass : {0}", FeatureClass.Name));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] SiteId : {0}", SiteId));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] VirtualPath : {0}", VirtualPath));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] EventSourceName : {0}", EventSourceName));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] AppPoolName : {0}", AppPoolName));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] CreateDefaultAppPool : {0}", CreateDefaultAppPool));
            Trace.WriteLine(string.Format("[WebApplicationDeployer] Host BaseUrl : {0}", HostBaseUrl));

            // Only null disables default documents; an empty sequence takes the else branch and
            // traces the header with no names.
            if (DefaultDocuments == null)
            {
                Trace.WriteLine("[WebApplicationDeployer] No default documents were specified, default documents will be disabled for this web application.");
            }
            else
            {
                Trace.Write("[WebApplicationDeployer] This web app will have the following default documents: ");
                // Writes the names on one trace line, e.g. "a.htm, b.htm, ", then ends the line
                // below.
                foreach (string defaultDocument in DefaultDocuments)
                {
                    Trace.Write(string.Format("{0}, ", defaultDocument));
                }
                Trace.WriteLine("");
            }


        }


        #region PROPERTIES
        public string HostBaseUrl { get; protected set; }
        public FeatureClass FeatureClass { get; protected set; }

        public string InstallFolder { get; protected set; }

        public bool CreateDefaultAppPool { get; protected set; }

        public string AppPoolName { get; protected set; }

        public string EventSourceName { get; protected set; }

        public IIISManager IisManager { get; protected set; }

        public string VirtualPath { get; protected set; }

        public long SiteId { get; protected set; }

        public IFeatureInstance Instance { get; protected set; }

        public IEnumerable<string> DefaultDocuments { get; protected set; }


        #endregion

        #region METHODS


        /// <summary>
        /// Builds the install steps in the order they must run and may throw before returning if a
        /// named pool is missing or a custom account fails verification.
        /// </summary>
        public List<DeploymentStep> GetDefaultDeploymentSteps()
        {
            var deploymentSteps = new List<DeploymentStep>();
            // The resolved folder is stored back, so every later step and the retract list use the
            // same path.
            InstallFolder = string.IsNullOrEmpty(InstallFolder) ?
                IisManager.GetDefaultFilePath(IisManager.FindSite(SiteId), VirtualPath) :
                InstallFolder;

            // Define the Web application before modifying the application pool
            deploymentSteps.Add(new SetupWebApplicationStep(SiteId, VirtualPath,
                IisManager, InstallFolder, DefaultDocuments));



            //attemp to create a default app pool if non was provided
            //NT AUTHORITY\NETWORK_SERVICE is the default account for the default app pool
            NTAccount currentAppPoolAccount = null;
            // The name is forced to the default; a create step and the account are set only when
            // that pool does not exist yet, so an existing default pool leaves
            // currentAppPoolAccount null.
            if (CreateDefaultAppPool)
            {
                AppPoolName = AppPoolConstants.DEFAULT_APP_POOL_NAME;
                var appPool = IisManager.FindAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME);
                if (appPool == null)
                {
                    // The default account comes from AppPoolConstants (the network service
                    // account) with a null password.
                    var account = new NTAccount(AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT);
                    deploymentSteps.Add(new CreateAppPoolStep(IisManager, AppPoolConstants.DEFAULT_APP_POOL_NAME, account, AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));
                    currentAppPoolAccount = account;
                }
            }
            else
            {
                var appPool = IisManager.FindAppPool(AppPoolName);

                //return a non-successful response if the app pool does not already exist and no default app pool creation
                if (appPool == null)
                {
                    // Thrown while the list is built, so no step has run yet.
                    throw new AppPoolNotFoundException { AppPoolName = AppPoolName };
                }

                // A custom account is checked now, before any step is queued.
                if (appPool.IsCustomAccount())
                {
                    appPool.Account.Verify();
                }

                currentAppPoolAccount = appPool.Account;

                //for v4 runtime app pools, we don't have to create it
                //for all other app pool runtimes, we need to create
                if (!appPool.IsAspNet4Runtime())
                {
                    // Passes the existing pool's own name and account with the default password
                    // constant.
                    deploymentSteps.Add(new CreateAppPoolStep(IisManager, appPool.Name, appPool.Account, AppPoolConstants.DEFAULT_APP_POOL_ACCOUNT_PASSWORD));
                }

            }

            // Binds the application to AppPoolName, which is either the default name or the
            // caller's pool.
            deploymentSteps.Add(new SetAppPoolStep(SiteId, VirtualPath, IisManager, AppPoolName));


            deploymentSteps.Add(new SetASPNetWildcardMappingStep(SiteId, VirtualPath, IisManager));

            // Template files are copied into the resolved install folder.
            deploymentSteps.Add(new CopyTemplateFilesStep(FeatureClass.DirectoryPath, FeatureClass.TemplateFiles, InstallFolder));


            deploymentSteps.Add(new SetIISAuthFlagsStep(SiteId, VirtualPath, IisManager, FeatureClass, tennantId));

            // Setup Events sources for custom logging
            deploymentSteps.Add(new CreateEventSourceStep("Obrotro Delivery Services", EventSourceName));

            // currentAppPoolAccount can be null here when the default pool already existed.
            deploymentSteps.Add(new SetEventSourceStep(currentAppPoolAccount, InstallFolder, "web.config", EventSourceName, "obrotro.deliveryservices/windowsEventLogger"));


            // Every web.config step below targets this path; each of them throws
            // FileNotFoundException at run time if the file is absent.
            var webConfigFilePath = Path.Combine(InstallFolder, "web.config");

            // The routing hostBaseUrl attribute is written only when a base URL was given.
            if(!string.IsNullOrEmpty(HostBaseUrl))
            {
                deploymentSteps.Add(
                    new SetConfigurationAttributeStep(
                        webConfigFilePath,
                        "/configuration/obrotro.deliveryservices/routing",
                        "hostBaseUrl",
                        HostBaseUrl));
            }

            if (!ServerInfo.LocalServer.IsCloudServer)
            {
                // Accepts 6.2 and later: 6.1 fails both tests, 6.2 passes the first, 10.0 passes
                // the second.
                if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2) ||
                     Environment.OSVersion.Version.Major > 6)
                {
                    deploymentSteps.Add(new AddConfigurationStep(webConfigFilePath, "/configuration/system.webServer", appInitializationConfig));

                }
            }

            if (ServerInfo.LocalServer.IsCloudServer)
            {
                deploymentSteps.Add(new AddConfigurationStep(webConfigFilePath, "/configuration/runtime", ngenReserveConfig));
            }

            // Sets httpRuntime minFreeThreads to 88 and minLocalRequestFreeThreads to 76 per
            // logical core, e.g. 352 and 304 on four cores.
            deploymentSteps.Add(new ConfigurePerformanceSettingsStep(webConfigFilePath));

            // For "/api/orders/" this yields "orders"; for "/" it yields an empty name.
            var currentApplicationName = GetApplicationName(VirtualPath);

            // The trace file path is computed now from the application name and fixed into the
            // step.
            var oldCircularTraceFilePath = SetCircularTracingFilenameStep.GetCircularTraceFilePath(currentApplicationName);
            Trace.WriteLine(string.Format("Adding step to set circular trace path to: {0}", oldCircularTraceFilePath));
            deploymentSteps.Add(new SetCircularTracingFilenameStep(webConfigFilePath, oldCircularTraceFilePath));

            // The tracing folder grant is skipped when no pool account is known.
            if (currentAppPoolAccount != null)
            {
                Trace.WriteLine(string.Format("Adding step to grant user {0} access to the tracing folder", currentAppPoolAccount.Value));
                deploymentSteps.Add(new GrantAccessToCircularTracingFolderStep(currentAppPoolAccount));
            }

            return deploymentSteps;
        }

        // Default steps work for most of the time
        public List<DeploymentStep> GetDefaultRetractSteps()
        {
            var deploymentSteps = new List<DeploymentStep>();
            // Template removal needs a folder; if deployment steps were never built and no folder
            // was given, only DestroyWebApplicationStep is added, with a null folder.
            if (!string.IsNullOrEmpty(InstallFolder))
            {
                deploymentSteps.Add(new RemoveTemplateFilesStep(FeatureClass.TemplateFiles,
                            InstallFolder));
            }

            deploymentSteps.Add(new DestroyWebApplicationStep(
                SiteId, VirtualPath, IisManager, InstallFolder));
            return deploymentSteps;
        }

        /// <summary>
        /// Returns the last path segment: "" or "/" give "", "foo" gives "foo", "/a/b" gives "b".
        /// </summary>
        private static string GetApplicationName(string virtualPath)
        {
            if( string.IsNullOrEmpty(virtualPath) || virtualPath.Equals("/", StringComparison.Ordinal))
            {
                return string.Empty;
            }

            var index = virtualPath.LastIndexOf('/');

            if (index == -1)
            {
                return virtualPath;
            }
            else
            {
                // A trailing slash leaves nothing after the last '/', so it is trimmed and the
                // search repeats: "/a/b/" becomes "/a/b", giving "b"; "//" becomes "/", giving "".
                if (index != virtualPath.Length-1)
                {
                    return virtualPath.Substring(index + 1);
                }

                //this virtualPath has a trailing slash: /foo/
                //and we call recursively on a substring removing the trailing slash
                return GetApplicationName(virtualPath.Substring(0, virtualPath.Length - 1));
            }
        }
        #endregion
    }
}
