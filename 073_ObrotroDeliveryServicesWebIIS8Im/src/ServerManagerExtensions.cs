namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Threading;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
    using Obrotro.DeliveryServices.Web.IIS8.Properties;

    using Microsoft.Web.Administration;

    /// <summary>
    /// Provides extensions for the IIS server manager.
    /// </summary>
    public static class ServerManagerExtensions
    {
        /// <summary>
        /// The IIS node for anonymous authentication.
        /// </summary>
        public const string AuthAnonymousNode = "system.webServer/security/authentication/anonymousAuthentication";

        /// <summary>
        /// The IIS node for basic authentication.
        /// </summary>
        public const string AuthBasicNode = "system.webServer/security/authentication/basicAuthentication";

        /// <summary>
        /// The IIS node for NTLM authentication.
        /// </summary>
        public const string AuthNTLMNode = "system.webServer/security/authentication/windowsAuthentication";

        /// <summary>
        /// The IIS node for MD5 authentication.
        /// </summary>
        public const string AuthMD5Node = "system.webServer/security/authentication/digestAuthentication";

        /// <summary>
        /// The IIS node for classic client certificate authentication.
        /// </summary>
        public const string AuthClientCertificateNode = "system.webServer/security/authentication/clientCertificateMappingAuthentication";

        /// <summary>
        /// The IIS node for IIS client certificate mapping authentication.
        /// </summary>
        public const string AuthIISClientCertificateNode = "system.webServer/security/authentication/iisClientCertificateMappingAuthentication";

        /// <summary>
        /// The IIS node for controlling client certificates being sent.
        /// </summary>
        public const string AccessSslNode = "system.webServer/security/access";

        /// <summary>
        /// The SSL access flags that must be set to capture client certificates.
        /// </summary>
        public const string AuthCertificateSslSettings = "Ssl, SslNegotiateCert, SslRequireCert";

        /// <summary>
        /// The attribute on which to set if the site is available.
        /// </summary>
        public const string Enabled = "enabled";

        /// <summary>
        /// The attribute to control SSL anf client certificate behaviour.
        /// </summary>
        public const string SslFlags = "sslFlags";

        /// <summary>
        /// The attribute to set for a bag of properties.
        /// </summary>
        public const string Value = "value";

        /// <summary>
        /// The attribute to control directory browsing display.
        /// </summary>
        public const string ShowFlags = "showFlags";

        /// <summary>
        /// The attribute to control handler policy.
        /// </summary>
        public const string AccessPolicy = "accessPolicy";

        /// <summary>
        /// The attribute to control use of relative paths.
        /// </summary>
        public const string EnableParentPaths = "enableParentPaths";

        /// <summary>
        /// The Root virtual path for an IIS Web Application.
        /// </summary>
        public const string RootPath = "/";

        /// <summary>
        /// The default managed runtime version for all ASP.Net 4 web applications.
        /// </summary>
        public const string AspNet4ManagedRuntimeVersion = "v4.0";

        /// <summary>
        /// "Read, Execute, Script" and NOT "Write"
        /// This controls the way in which to protect the static content 
        /// from uploads so that executable binaries are not allowed to be cached on IIS application (virtual directory) path.
        /// </summary>
        private const string ApplicationAccessPolicy = "Read, Execute, Script";

        /// <summary>
        /// The app pool authority.
        /// </summary>
        /// <remarks>
        /// This is of the form: IIS APPPOOL\MyAppPool
        /// </remarks>
        public const string ApplicationPoolAuthority = "IIS APPPOOL";

        /// <summary>
        /// Sets whether anonymous, basic, NTLM, MD5 or client certificate authentication is enabled for automation purposes.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="path">
        /// The path to modify
        /// </param>
        /// <param name="flags">
        /// The flags to set.
        /// </param>
        /// <param name="authenticationMetadata">
        /// The authentication metadata.
        /// </param>
        public static void SetAuthFlags(
            this ServerManager serverManager, 
            string path, 
            AuthFlags flags, 
            Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null)
        {
            bool anonymous = flags.IsAnonymousEnabled();
            bool basic = flags.IsBasicEnabled();
            bool ntlm = flags.IsNTLMEnabled();
            bool digest = flags.IsMD5Enabled();
            bool certificate = flags.IsCertificateEnabled();

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetAuthFlags] Path: {0} Flags: [Anonymous:{1}] [Basic:{2}] [MD5:{3}] [NTLM:{4}] [Certificate:{5}]", path, anonymous, basic, digest, ntlm, certificate);

            // Nothing in this method commits. The caller must call CommitChanges on the same
            // server manager for the edits to be saved.
            Configuration config = serverManager.GetApplicationHostConfiguration();

            // Anonymous Authentication
            ConfigurationSection anonymousSection = config.GetSection(AuthAnonymousNode, path);
            // Anonymous access stays on when certificate sign-in is chosen. Both certificate
            // mapping modules are switched off below, so the certificate is only captured and
            // never mapped to an account. Anonymous access is what then admits the request.
            anonymousSection[Enabled] = anonymous || certificate;

            // Basic Authentication
            ConfigurationSection basicSection = config.GetSection(AuthBasicNode, path);
            basicSection[Enabled] = basic;
            // Metadata is applied after the enabled flag. It is applied even when the method is
            // being disabled, so stored settings survive a later re-enable.
            WriteAuthenticationMetadata(basicSection, AuthFlags.AuthBasic, authenticationMetadata);

            // MD5 Authentication
            ConfigurationSection md5section = config.GetSection(AuthMD5Node, path);
            md5section[Enabled] = digest;
            WriteAuthenticationMetadata(md5section, AuthFlags.AuthMD5, authenticationMetadata);

            // NTLM Authentication
            ConfigurationSection ntlmSection = config.GetSection(AuthNTLMNode, path);
            ntlmSection[Enabled] = ntlm;
            WriteAuthenticationMetadata(ntlmSection, AuthFlags.AuthNTLM, authenticationMetadata);

            // Always turn off classic client certificate authentication
            ConfigurationSection clientAuth = config.GetSection(AuthClientCertificateNode, path);
            // This is forced off whatever the flags say. A caller therefore cannot turn
            // certificate-to-account mapping on through this method.
            clientAuth[Enabled] = false;

            // iis client certificate authentication
            ConfigurationSection iisClientAuth = config.GetSection(AuthIISClientCertificateNode, path);
            // This is also forced off for every flag combination, so certificate sign-in here
            // never maps certificates to Windows accounts.
            iisClientAuth[Enabled] = false;

            // if client certificate authentication then ensure IIS captures the client certificates.
            if (certificate)
            {
                // The flags are written only when certificate sign-in is requested. In every other
                // case the existing sslFlags at this path are left exactly as they were, not
                // cleared.
                ConfigurationSection sslConfigSection = config.GetSection(AccessSslNode, path);
                sslConfigSection[SslFlags] = AuthCertificateSslSettings;
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetAuthFlags] completed.");
        }

        /// <summary>
        /// This writes the authentication metadata a colleciton of arbitrary name value settings see: http://msdn2.microsoft.com/en-us/library/ms525500.aspx
        /// </summary>
        /// <param name="authSection">
        /// The authentication section.
        /// </param>
        /// <param name="authFlag">
        /// The auth flag.
        /// </param>
        /// <param name="authenticationMetadata">
        /// The authentication metadata.
        /// </param>
        private static void WriteAuthenticationMetadata(ConfigurationSection authSection, AuthFlags authFlag, Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata)
        {
            // A null dictionary, or one with no entry for this flag, writes nothing. Each key is
            // used as an attribute name on the section.
            if (authenticationMetadata != null)
            {
                if (authenticationMetadata.ContainsKey(authFlag))
                {
                    foreach (KeyValuePair<string, string> kvp in authenticationMetadata[authFlag])
                    {
                        authSection[kvp.Key] = kvp.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the IIS site having the specified identifier.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="siteId">The identifier.</param>
        /// <returns>The <see cref="Site"/></returns>
        public static Site GetIisSite(this ServerManager serverManager, long siteId)
        {
            // This returns null when no site has the given identifier.
            return serverManager.Sites.FirstOrDefault(site => siteId == site.Id);
        }

        /// <summary>
        /// Gets the IIS Application having the specified identifier in the specified site.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="webApplication">the web application.</param>
        /// <returns>
        /// The <see cref="Application"/>.
        /// </returns>
        public static Application GetIisApplication(this ServerManager serverManager, IWebApplication webApplication)
        {
            // The application path is matched without regard to case. This returns null when the
            // site or the application is absent.
            return serverManager.Sites.Where(site => webApplication.WebSite.Id == site.Id).SelectMany(site => site.Applications)
                .FirstOrDefault(application => application.Path.Equals(webApplication.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sets the default documents for the specified path.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="path">The path. This should always be a web application for PNAgent compatibility.</param>
        /// <param name="defaultDocuments">The default documents to set. If empty all default documents will be removed.</param>
        public static void SetDefaultDocuments(this ServerManager serverManager, string path, IEnumerable<string> defaultDocuments)
        {
            Configuration config = serverManager.GetApplicationHostConfiguration();
            ConfigurationSection defaultDocumentsSection = config.GetSection("system.webServer/defaultDocument", path);

            // If none are specified then disable the defaults - NOT recommended.
            if (defaultDocuments == null)
            {
                IisTracer.Tracer.WriteInformation("[IIS8.ServerManager.SetDefaultDocuments] Disabling default documents for Path: '{0}'", path);
                // Null disables default documents but leaves the file list as it was. An empty
                // sequence instead clears the list and then also disables it.
                defaultDocumentsSection[Enabled] = false;
            }
            else
            {
                // Remove all default documents, this will remove the inherited defaults.
                ConfigurationElementCollection collection = defaultDocumentsSection.GetCollection("files");
                // Clearing at this path also hides the entries inherited from higher levels. Only
                // the documents passed in will apply.
                collection.Clear();
                int documents = 0;
                foreach (string defaultDocument in defaultDocuments)
                {
                    ConfigurationElement element = collection.CreateElement("add");
                    element[Value] = defaultDocument;
                    collection.Add(element);
                    documents++;
                }

                // For example, { "default.aspx" } gives one entry with the section enabled, while
                // an empty sequence gives no entries and disables it.
                defaultDocumentsSection[Enabled] = documents > 0;
            }
        }

        /// <summary>
        /// Sets the web application and web service defaults to tighten security...
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="path">The path to set defaults on.</param>
        public static void SetApplicationDefaultAttributes(this ServerManager serverManager, string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetApplicationDefaultAttributes] Path: '{0}'", path);

            // Like the helpers it calls, this only edits configuration. The caller must commit.
            Configuration config = serverManager.GetApplicationHostConfiguration();

            // Directory Browsing
            ConfigurationSection directoryBrowseSection = config.GetSection("system.webServer/directoryBrowse", path);
            // Listing is off, but the display flags are still set so that the stored value is
            // known if browsing is later enabled.
            directoryBrowseSection[Enabled] = false;
            directoryBrowseSection[ShowFlags] = "Date, Time, Size, Extension";

            // Handler Access Policy
            ConfigurationSection handlersSection = config.GetSection("system.webServer/handlers", path);
            // Write is left out of the handler policy, so handlers that need write access are not
            // run under this path.
            handlersSection[AccessPolicy] = ApplicationAccessPolicy;

            // Asp
            ConfigurationSection aspSection = config.GetSection("system.webServer/asp", path);
            aspSection[EnableParentPaths] = false;

            // Default Documents
            SetDefaultDocuments(serverManager, path, null);

            // Anonymous authentication only for each application created.
            SetAuthFlags(serverManager, path, AuthFlags.AuthAnonymous);

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetApplicationDefaultAttributes] Completed");
        }

        /// <summary>
        /// Deletes the specified location path.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="path">The path.</param>
        public static void DeleteLocationPath(this ServerManager serverManager, string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DeleteLocationPath] Path: '{0}'", path);

            Configuration config = serverManager.GetApplicationHostConfiguration();
            // This removes the whole location element for the path, including every section set on
            // it by the methods above.
            config.RemoveLocationPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DeleteLocationPath] Completed");
        }

        /// <summary>
        /// Creates an app pool with a standard configuration and specified identity.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="appPoolName">Name of the app pool.</param>
        /// <param name="ntAccountName">Name of the nt account.</param>
        /// <param name="password">The password.</param>
        /// <returns>The <see cref="ApplicationPool"/>.</returns>
        public static ApplicationPool CreateAppPool(
            this ServerManager serverManager,
            string appPoolName,
            string ntAccountName,
            string password)
        {
            // This uses the ASP.NET 4 runtime ("v4.0") by default.
            return CreateAppPool(serverManager, appPoolName, ntAccountName, password, AspNet4ManagedRuntimeVersion);
        }

        /// <summary>
        /// Creates an app pool with a standard configuration and specified identity.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="appPoolName">Name of the app pool.</param>
        /// <param name="ntAccountName">Name of the nt account.</param>
        /// <param name="password">The password.</param>
        /// <param name="managedRuntimeVersion">Version of the managed runtime.</param>
        /// <returns>The <see cref="ApplicationPool"/>.</returns>
        public static ApplicationPool CreateAppPool(
            this ServerManager serverManager,
            string appPoolName, 
            string ntAccountName, 
            string password, 
            string managedRuntimeVersion)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.CreateAppPool] AppPool: {0} Account: {1} Managed Runtime: {2}", appPoolName, ntAccountName, managedRuntimeVersion);

            // Validate input
            if (string.IsNullOrEmpty(appPoolName))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The AppPool name was not specified");
                throw new ArgumentNullException("appPoolName", Resources.ExMsgUnspecifiedPoolName);
            }

            if (string.IsNullOrEmpty(ntAccountName))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The account was not specified");
                throw new ArgumentNullException("ntAccountName", Resources.ExMsgUnspecifiedUserAccount);
            }

            // Validate account or AppPoolIdentity
            NTAccount account = null;
            ProcessModelIdentityType appPoolIdentityType;
            // An account such as "IIS APPPOOL\MyPool" selects the built-in pool identity instead
            // of a Windows account lookup.
            if (ntAccountName.StartsWith(ApplicationPoolAuthority, StringComparison.OrdinalIgnoreCase))
            {
                // The extra 1 skips the backslash. In "IIS APPPOOL\MyPool" the prefix is 10
                // characters, so Substring(11) gives "MyPool", and that name must equal the pool
                // name.
                string poolAsUser = ntAccountName.Substring(ApplicationPoolAuthority.Length + 1);
                if (!poolAsUser.Equals(appPoolName, StringComparison.OrdinalIgnoreCase))
                {
                    IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The account {0} was not an app pool identity.", ntAccountName);
                    throw new ArgumentOutOfRangeException("ntAccountName", string.Format(Resources.ExMsgInvalidAccountForAppPoolIdentity, ntAccountName, appPoolName));
                }

                appPoolIdentityType = ProcessModelIdentityType.ApplicationPoolIdentity;
            }
            else
            {
                // Built-in service accounts resolve to their own identity types. Any other account
                // becomes a specific user and needs a password.
                account = ValidateNTAccount(ntAccountName, password, out appPoolIdentityType);
            }

            // Create AppPool and set usage options
            ApplicationPool appPool = serverManager.ApplicationPools.Add(appPoolName);
            appPool.AutoStart = true;
            appPool.Cpu.Action = ProcessorAction.NoAction;
            // A limit of 0 with NoAction means the pool's CPU use is never throttled.
            appPool.Cpu.Limit = 0;
            appPool.Cpu.ResetInterval = TimeSpan.Zero;
            appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
            appPool.ManagedRuntimeVersion = managedRuntimeVersion;
            // A zero idle timeout keeps the worker process running when there are no requests.
            appPool.ProcessModel.IdleTimeout = TimeSpan.Zero;

            // Set AppPool Identity
            if (appPoolIdentityType == ProcessModelIdentityType.SpecificUser)
            {
                appPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                // ValidateNTAccount returns a non-null account whenever it reports SpecificUser,
                // so this branch only guards that rule.
                if (account == null)
                {
                    // this is defensive against the call to ValidateNTAccount
                    IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The account was null??");
                    throw new ArgumentNullException();
                }

                appPool.ProcessModel.UserName = account.Value;
                // The password is stored in the pool configuration only for a specific user. The
                // built-in identities need none.
                appPool.ProcessModel.Password = password;
            }
            else
            {
                appPool.ProcessModel.IdentityType = appPoolIdentityType;
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.CreateAppPool] AppPool was created.");
            return appPool;
        }

        /// <summary>
        /// Creates a virtual directory for a given web application
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="webApp">The web application.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="physicalPath">The physical path.</param>
        public static void CreateVirtualDirectory(this ServerManager serverManager, IWebApplication webApp, string virtualPath, string physicalPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Web Application is invalid");
                throw new ArgumentNullException("webApp");
            }

            // The root path is rejected separately below. This check alone would allow it.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            // "/" is the application's own root directory and cannot be added again as a virtual
            // folder.
            if (RootPath.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            // A relative physical path is refused because it would resolve against an unknown
            // base.
            if (string.IsNullOrEmpty(physicalPath) || !Path.IsPathRooted(physicalPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Physical path: {0} is not allowed", physicalPath);
                throw new ArgumentOutOfRangeException("physicalPath");
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.CreateVirtualDirectory] WebApp: {0} Virtual Path: {1} Physical Path: {2}", webApp.Name, virtualPath, physicalPath);

            Application app = GetIisApplication(serverManager, webApp);
            if (app == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual Path: {0} in Web Application: {1}", webApp.VirtualPath, webApp.Name);
                throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            // Check if Virtual Path already exists
            if (app.VirtualDirectories.Any(vd => vd.Path.Equals(virtualPath, StringComparison.OrdinalIgnoreCase)))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual path: {0} already exists for web application: {1}", virtualPath, webApp.Name);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            // Create virtual directory
            app.VirtualDirectories.Add(virtualPath, physicalPath);

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.CreateVirtualDirectory] Directory created.");
        }

        /// <summary>
        /// Sets the schedule for recycling the application pool.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="applicationPool">The application pool name.</param>
        /// <param name="periodicRestartTime">Time interval.</param>
        /// <param name="periodicRestartSchedule">An array of times of day to restart the application pool.</param>
        public static void SetApplicationPoolRestartProperties(
            this ServerManager serverManager,
            string applicationPool,
            TimeSpan periodicRestartTime,
            TimeSpan[] periodicRestartSchedule)
        {
            if (applicationPool == null)
            {
                throw new ArgumentNullException("applicationPool");
            }

            // The indexer returns null for an unknown pool name, which is reported as out of
            // range.
            ApplicationPool appPool = serverManager.ApplicationPools[applicationPool];
            if (appPool == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.SetApplicationPoolRestartProperties] The application pool: {0} was not found", applicationPool);
                throw new ArgumentOutOfRangeException("applicationPool");
            }

            // clear the schedule
            appPool.Recycling.PeriodicRestart.Schedule.Clear();

            // add the new schedule
            foreach (TimeSpan restartTime in periodicRestartSchedule)
            {
                appPool.Recycling.PeriodicRestart.Schedule.Add(restartTime);
            }

            // A zero interval turns off restarts based on elapsed time and leaves only the
            // scheduled times.
            appPool.Recycling.PeriodicRestart.Time = periodicRestartTime;

            // This is the only method here that commits its own changes. Any pending edits on the
            // same server manager are saved with it.
            serverManager.CommitChanges();
        }

        /// <summary>
        /// Destroys name virtual directory for a given web application.
        /// </summary>
        /// <param name="serverManager">The server manager.</param>
        /// <param name="webApp">The web application.</param>
        /// <param name="virtualPath">The virtual path for which to remove.</param>
        public static void DestroyVirtualDirectory(this ServerManager serverManager, IWebApplication webApp, string virtualPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] The parent web application was not specified.");
                throw new ArgumentNullException("webApp");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] Virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (RootPath.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] Virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DestroyVirtualDirectory] WebApp: {0} Virtual Path: {1}", webApp.Name, virtualPath);

            Application app = GetIisApplication(serverManager, webApp);
            if (app == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] Web application: {0} was not found in the server manager.", webApp.Name);
                throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            // Check if Virtual Path already exists - don't throw if not just proceed...
            VirtualDirectory virtualDirectory = app.VirtualDirectories.FirstOrDefault(vd => vd.Path.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
            // A missing virtual folder is not an error, so the method can be called again safely.
            if (virtualDirectory != null)
            {
                // The removal is not committed here.
                app.VirtualDirectories.Remove(virtualDirectory);
                IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DestroyVirtualDirectory] Virtual Path: {0} was removed", virtualPath);
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DestroyVirtualDirectory] Completed.");
        }

        /// <summary>
        /// Ensures that the specified app pool is started.
        /// </summary>
        /// <param name="serverManager">
        /// The server Manager.
        /// </param>
        /// <param name="appPoolName">
        /// The app pool Name.
        /// </param>
        /// <exception cref="ArgumentException">
        /// If the app pool cannot be found.
        /// </exception>
        public static void EnsureAppPoolStarted(this ServerManager serverManager, string appPoolName)
        {
            // The name is matched without regard to case. An unknown pool throws before any state
            // is read.
            ApplicationPool appPool = serverManager.ApplicationPools.FirstOrDefault(IsAppPool(appPoolName));
            if (appPool == null)
            {
                throw new ArgumentException("appPoolName");
            }

            // The state is read with retries, because reading it can fail with a COM error while
            // the service is busy.
            ObjectState currentState = WaitForState(appPool);
            // The waits use the pool's own startup and shutdown limits, so a pool configured with
            // longer limits gets longer waits.
            TimeSpan startTimeout = appPool.ProcessModel.StartupTimeLimit;
            TimeSpan stopTimeout = appPool.ProcessModel.ShutdownTimeLimit;

            switch (currentState)
            {
                case ObjectState.Started:
                    IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.EnsureAppPoolStarted] Application Pool: {0} was already started", appPool.Name);
                    break;
                case ObjectState.Starting:
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + startTimeout);
                    break;
                case ObjectState.Stopped:
                // An unknown state is treated like a stopped one, and a start is attempted.
                case ObjectState.Unknown:
                    IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.EnsureAppPoolStarted] Starting Application Pool: {0}", appPool.Name);
                    appPool.Start();
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + startTimeout);
                    break;
                case ObjectState.Stopping:
                    // The pool must be fully stopped before Start is called. Calling it while the
                    // pool is still stopping would not leave it started.
                    WaitForAppPool(appPool, ObjectState.Stopped, SystemTime.Now + stopTimeout);
                    appPool.Start();
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + startTimeout);
                    break;
            }
        }

        /// <summary>
        /// Checks whether the app pool name matches the input.
        /// </summary>
        /// <param name="appPoolName">
        /// Name of the app pool.
        /// </param>
        /// <returns>
        /// The function to check whether an application pool matches the input.
        /// </returns>
        private static Func<ApplicationPool, bool> IsAppPool(string appPoolName)
        {
            return ap => ap.Name.Equals(appPoolName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Waits until we get a state value back from app pool.
        /// </summary>
        /// <param name="appPool">
        /// The app pool.
        /// </param>
        /// <returns>
        /// The current object state.
        /// </returns>
        private static ObjectState WaitForState(ApplicationPool appPool)
        {
            // State reads are retried every 100 ms for up to 180 seconds. After that the last COM
            // error is rethrown to the caller.
            DateTime endWait = SystemTime.Now + 180.Seconds();
            ObjectState currentState;
            while (true)
            {
                try
                {
                    currentState = appPool.State;
                }
                catch (COMException)
                {
                    if (SystemTime.Now > endWait)
                    {
                        throw;
                    }

                    Thread.Sleep(100);
                    continue;
                }

                // Any state value ends the loop, even one other than the state the caller wants.
                break;
            }

            return currentState;
        }

        /// <summary>
        /// Waits for an application pool to reach a specified state and then times out.
        /// </summary>
        /// <param name="appPool">
        /// The app pool.
        /// </param>
        /// <param name="desiredState">
        /// The desired state.
        /// </param>
        /// <param name="endWait">
        /// When to stop waiting.
        /// </param>
        private static void WaitForAppPool(ApplicationPool appPool, ObjectState desiredState, DateTime endWait)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.WaitForAppPool] Waiting for Application Pool: {0} to be in state: {1}, until: {2}, current state is: {3}", appPool.Name, desiredState, endWait, appPool.State);

            // The state is polled every 500 ms until the deadline. The pool may still reach the
            // desired state between the last poll and the final check.
            while (appPool.State != desiredState && SystemTime.Now < endWait)
            {
                Thread.Sleep(500);
            }

            // Reaching the deadline without the desired state throws. There is no silent return.
            if (appPool.State != desiredState)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.WaitForAppPool] Failed to change Application Pool: {0} state to: {1}", appPool.Name, desiredState);
                throw new InvalidOperationException();
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.WaitForAppPool] Application Pool: {0} now in state: {1}", appPool.Name, desiredState);
        }

        /// <summary>
        /// Validates the NT account.
        /// </summary>
        /// <param name="ntAccount">The NT account.</param>
        /// <param name="password">The password.</param>
        /// <param name="appPoolIdentityType">Type of the app pool identity.</param>
        /// <returns>The <see cref="NTAccount"/>.</returns>
        private static NTAccount ValidateNTAccount(string ntAccount, string password, out ProcessModelIdentityType appPoolIdentityType)
        {
            NTAccount nt;
            SecurityIdentifier sid;
            try
            {
                nt = new NTAccount(ntAccount);
                // An unknown account fails at Translate. The error is logged and rethrown
                // unchanged.
                sid = (SecurityIdentifier)nt.Translate(typeof(SecurityIdentifier));
            }
            catch
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.ValidateNTAccount] Account: {0} is invalid", ntAccount);
                throw;
            }

            // Built-in accounts are matched by SID rather than by name, so any spelling or
            // language of the account name maps to the correct identity type.
            if (sid.Equals(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null)))
            {
                appPoolIdentityType = ProcessModelIdentityType.LocalSystem;
            }
            else if (sid.Equals(new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null)))
            {
                appPoolIdentityType = ProcessModelIdentityType.LocalService;
            }
            else if (sid.Equals(new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null)))
            {
                appPoolIdentityType = ProcessModelIdentityType.NetworkService;
            }
            else
            {
                appPoolIdentityType = ProcessModelIdentityType.SpecificUser;

                // For safety only check what we do not validate...
                if (string.IsNullOrEmpty(password))
                {
                    IisTracer.Tracer.WriteError("[IIS8.ServerManager.ValidateNTAccount] Account: {0}, password is invalid", ntAccount);
                    throw new ArgumentOutOfRangeException("password", string.Format(Resources.ExMsgInvalidPassword, ntAccount));
                }
            }

            return nt;
        }
    }
}
