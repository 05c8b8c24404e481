/*
 * Manages a local IIS server through Microsoft.Web.Administration's ServerManager: application
 * pools, web applications, virtual directories, site redirects and applicationHost location paths.
 * Two caches, AppPools and WebSites, are rebuilt from live IIS configuration by
 * ReloadApplicationPools and ReloadWebSites, or by Reload for both; callers' objects are checked
 * against these caches before anything changes. Most changes go through a short-lived
 * ServerManager, are committed once, and are followed by a reload so later lookups see the result.
 * Creating and destroying applications also creates or prunes physical folders on disk and adjusts
 * authentication location entries for intermediate folders. The site cache holds only running web
 * sites with their http and https bindings, whose hostnames come from a certificate, the binding
 * host or the machine name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;

using System.IO;

using Obrotro.DeliveryServices.Web.IIS8.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions;

using Obrotro.DeliveryServices.Security.Certificates.Configuration;

using Microsoft.Web.Administration;
using Microsoft.Win32;

using IisTracer = Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics.IisTracer;


namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    /// <summary>
    /// Wrapper for the Microsoft 'ServerManager' class.  Provides all the common IIS-related calls that I can anticipate.
    /// </summary>
    public class WebManager8 : IISManagerBase
    {

        #region Consts

        /// <summary>
        /// Attribute name and value written only onto pools that CreateAppPool newly creates; a
        /// pool converted to v4.0 there keeps whatever start mode it already had.
        /// </summary>
        private const string AppPoolStartMode = "startMode";
        private const string AlwaysRunning = "AlwaysRunning";


        /// <summary>
        /// Application attribute that CreateApplication sets to true on every application it adds.
        /// </summary>
        private const string PreLoadEnabled = "preloadEnabled";

        #endregion


		#region public methods


		#region Application Pool

		/// <summary>
		/// 
		/// </summary>
		/// <param name="application"></param>
		/// <param name="pool"></param>
		public override void SetApplicationPool(IWebApplication application, IAppPool pool)
		{
			// Moves an application onto another pool. Inputs are validated, then the application
			// and the pool are both resolved against the cached lists instead of being trusted as
			// given. The live IIS application is updated and committed, and Reload then rebuilds
			// both caches.
			if (application == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Web application was not specified.");
				throw new ArgumentNullException("application");
			}

			if (pool == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Application pool was not specified.");
				throw new ArgumentNullException("pool");
			}

			if (application.WebSite == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Web application did not have a web site specified.");
				// A WebSite is required because the lookup below is keyed by the site id plus the
				// virtual path.
				throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgImproperApplication, "WebSite"));
			}

			// Find this application in our list and not from the given
			// application which is only a read-only copy from UI

			IWebApplication appToUpdate = FindApplication(application.WebSite.Id, application.VirtualPath);

			if (appToUpdate == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Web application not found in Server Manager. Virtual Path: {0} Web Site Name: {1}", application.VirtualPath, application.WebSite.Name);
				string message = string.Format(Resources.ExMsgAppNotFound, application.VirtualPath, application.WebSite.Name);
				throw new ArgumentOutOfRangeException("application", message);
			}

			// Find this pool in our list and not from the given
			// app pool which is only a read-only copy from UI
			IAppPool appPoolToUpdate = FindAppPool(pool.Name);

			// The pool is matched only by name; an unknown name throws AppPoolNotFoundException
			// before any ServerManager is opened, so nothing is written.
			if (appPoolToUpdate == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Application Pool: {0} not found in the Server Manager", pool.Name);
				throw new AppPoolNotFoundException(pool.Name);
			}

			using (ServerManager iis = new ServerManager())
			{
				// GetIisApplication maps the cached record back onto the live object inside this
				// ServerManager; the cache can lag behind IIS, hence this second not-found check.
				Microsoft.Web.Administration.Application iisApplication = iis.GetIisApplication(appToUpdate);
				if (iisApplication == null)
				{
					IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] IIS application at virtual path: {0} in site named: {1} not found in the Server Manager", application.VirtualPath, application.WebSite.Name);
					throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgAppNotFound, application.VirtualPath, application.WebSite.Name));
				}

				iisApplication.ApplicationPoolName = appPoolToUpdate.Name;
				// Without this commit the new pool name would be dropped when the ServerManager is
				// disposed.
				iis.CommitChanges();
			}

			// After the rebuild, the cached WebApplication8.AppPool (filled from
			// ApplicationPoolName in GetWebApplications) shows the new pool.
			Reload();
		}

        public override void SetApplicationPoolRestartProperties(IAppPool pool,
            TimeSpan periodicRestartTime, TimeSpan[] periodicRestartSchedule)
        {
            // Only the pool argument is checked; its name, the periodic restart interval and the
            // array of restart times are passed unchanged to the
            // SetApplicationPoolRestartProperties extension on ServerManager.
            if (null == pool)
            {
                throw new ArgumentNullException("pool");
            }

            // No reload follows, because the cached pool records built by ReloadApplicationPools
            // hold only name, account, identity type and runtime version, none of which this
            // touches.
            using (ServerManager iis = new ServerManager())
            {
                iis.SetApplicationPoolRestartProperties(pool.Name, periodicRestartTime, periodicRestartSchedule);
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="pool"></param>
        public override void StartApplicationPool(string pool)
        {
            if (pool == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.StartApplicationPool] Application pool was not specified.");
                throw new ArgumentNullException("pool");
            }

            // Existence is tested through FindAppPool, which CreateAppPool calls right after
            // ReloadApplicationPools; a pool added to IIS since the last reload can be reported
            // missing until that reload runs.
            if (FindAppPool(pool) == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.StartApplicationPool] Application Pool: {0} not found in the Server Manager", pool);
                throw new AppPoolNotFoundException(pool);
            }

            using (ServerManager iis = new ServerManager())
            {
                ApplicationPool iisPool = iis.ApplicationPools[pool];
                // The state is read once, and Start() runs only when it is not Started or
                // Starting, so a second call on a running pool does nothing.
                ObjectState s = iisPool.State;
				if (s != ObjectState.Started && s != ObjectState.Starting)
				{
					IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StartApplicationPool] Starting Application Pool {0} - State {1}", pool, s);
					iisPool.Start();
				}
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="pool"></param>
        public override void StopApplicationPool(string pool)
        {
            if (pool == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.StopApplicationPool] Application pool was not specified.");
                throw new ArgumentNullException("pool");
            }

            if (FindAppPool(pool) == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.StopApplicationPool] Application Pool: {0} not found in the Server Manager", pool);
                throw new AppPoolNotFoundException(pool);
            }

            using (ServerManager iis = new ServerManager())
            {
                ApplicationPool iisPool = iis.ApplicationPools[pool];

                ObjectState s = iisPool.State;
				// Only a pool not already Stopped or Stopping gets a Stop call; only in that case
				// does the method go on to wait for the state and then for every worker process. A
				// pool already Stopping returns at once without any waiting.
				if (s != ObjectState.Stopped && s != ObjectState.Stopping)
				{
					IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StopApplicationPool] Stopping Application Pool {0} - State {1}", pool, s);
					// With `recheck-- > 0` starting at 6 the loop body runs at most six times, so
					// six 10-second sleeps, about one minute; when the budget runs out recheck
					// ends at -1.
					int recheck = 6; // avoid an infinite loop
					// Stop() returns the state right after the request. Stopping is already
					// accepted as done here, which is why the worker processes are awaited
					// separately below.
					s = iisPool.Stop();
					while (s != ObjectState.Stopped && s != ObjectState.Stopping && recheck-- > 0)
					{
						IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StopApplicationPool] Waiting for Application Pool {0} to stop {1}", pool, iisPool.State);
						Thread.Sleep(10000); // wait up to 1 min
						s = iisPool.State;
					}
					// recheck is below zero only when the loop ended by exhausting its budget; if
					// the state turned Stopped or Stopping, the loop condition short-circuits
					// before the decrement.
					if (s != ObjectState.Stopped && s != ObjectState.Stopping && recheck < 0)
					{
						IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StopApplicationPool] Unable to stop Application Pool {0}, State {1}", pool, iisPool.State);
						throw new TimeoutException(string.Format(Resources.ExMsgUnableToStopAppPool, pool));
					}

					// Worker processes can still be running after the pool state has changed, so
					// each listed worker is waited for in turn.
					foreach (WorkerProcess worker in iisPool.WorkerProcesses)
					{
						// The budget is reset per worker: one initial 10-second WaitForExit plus
						// up to six more inside the loop, so up to 70 seconds for each worker.
						recheck = 6; // 1min
                        Process proc = null;
						try
						{
							IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StopApplicationPool] Application Pool {0}, wait for worker {1} to stop", pool, worker.ProcessId);
							// GetProcessById throws when the process has already gone. The catch
							// below logs that as "not available" and leaves proc null, so the
							// timeout check is skipped for that worker.
							proc = Process.GetProcessById(worker.ProcessId);
							proc.WaitForExit(10 * 1000);
							while (!proc.HasExited && recheck-- > 0)
							{
								IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StopApplicationPool] Waiting for Application Pool {0} worker {1} to stop", pool, proc.Id);
								proc.WaitForExit(10 * 1000);
							}
						} catch
						{
							// Any failure while waiting is only logged as a warning, and the loop
							// moves on to the next worker.
							IisTracer.Tracer.WriteWarning("[IIS8.WebManager8.StopApplicationPool] Application Pool {0} worker process {1} not available", pool, worker.ProcessId);
						}

						// A worker still alive after its budget aborts the whole call with
						// TimeoutException, and later workers are not checked.
						if (proc != null && !proc.HasExited)
						{
							IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.StopApplicationPool] Unable to stop Application Pool {0}, worker {1} still running", pool, proc.Id);
							throw new TimeoutException(string.Format(Resources.ExMsgUnableToStopAppPool, pool));
						}
					}
				}
            }
        }

        #endregion Application Pool


		/// <summary>
		/// Clears and rebuilds the application pool and web site cache
		/// </summary>
		public override void Reload()
		{
			// Pools are rebuilt first, then sites. Each reload clears its cache before filling it
			// with new objects, so records a caller got before a Reload are detached copies that
			// no longer change.
			ReloadApplicationPools();
			ReloadWebSites();
		}


		public override string GetDefaultFilePath(IWebSite site, string virtualPath)
		{
			// The out values (intermediate folders, site folder, physical path) are computed and
			// discarded; only the return value of WebSite8.GetDefaultFolderStructure is passed on.
			List<string> dummyFolders;
			string siteFolder;
			string physicalPath;
			return WebSite8.GetDefaultFolderStructure(site, virtualPath, out dummyFolders, out siteFolder, out physicalPath);
		}

        #region Application


        /// <summary>
        /// Creates a web application
        /// </summary>
        /// <param name="site">Web site that the folders will be placed under</param>
        /// <param name="virtualPath">Virtual path where folders root will be placed</param>
        /// <param name="folderPath">The phyiscal path to place the components
        ///     <para>If null, then the default one is created</para>
        /// </param>
        public override IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath)
        {
            // Steps run in a fixed order. First the virtual path is checked to be free and the
            // physical folder is settled and checked. Any missing intermediate folders are then
            // created on disk. One ServerManager then adds the application, sets its pool, preload
            // flag, default attributes and anonymous authentication on intermediate locations, and
            // commits once. Last come a reload and a lookup in the rebuilt cache.
            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateApplication] The web site was not specified.");
                throw new ArgumentNullException("site");
            }

            // Filled by WebSite8.CheckIfVirtualPathIsFree: the intermediate folder segments used
            // below, the parent physical and virtual paths those segments are appended to, and the
            // physical path used when folderPath is empty.
            List<string> emptydummyfolders = new List<string>();
			string parentptysicalpath = string.Empty;
			string parentvirutalpath = string.Empty;
			string sitephysicalpath = string.Empty;
            if (!WebSite8.CheckIfVirtualPathIsFree(site, virtualPath, ref emptydummyfolders,
                                                   ref parentptysicalpath, ref parentvirutalpath,
                                                   ref sitephysicalpath))
            {
                // A path that is not free throws before anything touches the disk or IIS.
                throw new InvalidOperationException(string.Format(Resources.ExMsgUnavailableApplication,
                                                                  virtualPath, folderPath, site.Name));
            }

            // If default physical path was given
            // then get the parent site physical path & create a folder path
            if (string.IsNullOrEmpty(folderPath))
            {
                // With no folderPath given, the path computed by the free-path check is used. In
                // that case CheckIfVirtualPathIsFree(long, string) returning true predicts that
                // the existence check below passes.
                folderPath = sitephysicalpath;
            }

            // The application folder must not exist yet; it is created further down, after the IIS
            // entry has been added.
            if (Directory.Exists(folderPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateApplication] Specified physical path: {0} already exists.", folderPath);
                throw new InvalidOperationException(
                    string.Format(Resources.ExMsgUnavailablePhysicalPath, sitephysicalpath, virtualPath));
            }

            // Remove the root path '/' as upon commiting changes
            // it gives 'illegal' operation error stating that the 
            // path is already defined
            emptydummyfolders.RemoveAt(emptydummyfolders.Count - 1);

            /* Loop through all the folders and find if they exist in disk
            * If they do not then creats means of them
            */
            if (emptydummyfolders.Count > 0)
            {
                foreach (
                    string folder in
                        emptydummyfolders.Select((path) => string.Format("{0}{1}", parentptysicalpath, path.Replace("/", "\\"))).Where((dummyFolderName) => !Directory.Exists(dummyFolderName)))
                {
                    Directory.CreateDirectory(folder);
                }
            }

            using (ServerManager iis = new ServerManager())
            {
                // The site is resolved again by id inside this ServerManager; the caller's
                // IWebSite only supplies Id, Name and its concrete type.
                Microsoft.Web.Administration.Site iisSite = iis.GetIisSite(site.Id);

                if (iisSite == null)
                {
                    IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateApplication] Web Site: {0} was not found.", site.Id);
                    throw new ArgumentOutOfRangeException("site", String.Format(Resources.ExMsgWebSiteNotFound, site.Id));
                }

                // Add registers the path with folderPath as the physical path of the new
                // application's root virtual directory; the folder itself is created a few lines
                // below.
                Microsoft.Web.Administration.Application theApp = iisSite.Applications.Add(virtualPath, folderPath);
                // Only a WebSite8 carries DefaultApplPoolName, taken from the site's root
                // application in ReloadWebSites; for other IWebSite types the pool IIS assigns by
                // default is kept.
                if (site is WebSite8)
                    theApp.ApplicationPoolName = ((WebSite8) site).DefaultApplPoolName;

                theApp.SetAttributeValue(PreLoadEnabled, true);

                IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.CreateApplication] Web application created at: {0}", virtualPath);

                /*******************************************************
                * Create physical folders that corresponds to the 
                * virtual folders & assign Anonymous Authentication rules
                ********************************************************/
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // Set attributes for the Application created
                iis.SetApplicationDefaultAttributes(string.Format("{0}{1}", site.Name, virtualPath));

                // Set Authentication settings for the dummy folders containing the application
                foreach (
                    string fullpath in
                        emptydummyfolders.Select(
                            (path) =>
                            string.Format(@"{0}{1}", site.Name, (parentvirutalpath.Equals(@"/") ? path : string.Format("{0}{1}", parentvirutalpath, path))))
                    )
                {
                    // Location paths are the site name plus a virtual path. When the parent
                    // virtual path is "/", segment "/u" in site "MySite" gives "MySite/u"; with
                    // parent "/x" the parent is inserted, giving "MySite/x/u". Each one is set to
                    // anonymous authentication only.
                    iis.SetAuthFlags(fullpath, AuthFlags.AuthAnonymous, null);
                }

                // This single commit covers the application, its pool, the preload flag, the
                // default attributes and every authentication entry.
                iis.CommitChanges();
            }

            Reload();

            // The rebuilt cache holds only running web sites, so an application added to a stopped
            // site has no entry to be returned here.
            return FindApplication(site.Id, virtualPath);
        }


        /// <summary>
        /// Destroys a web application
        /// </summary>
        /// <param name="application">Web application representation</param>
        public override void DestroyApplication(IWebApplication application)
        {
            // Deletes an application after checking it against a freshly reloaded cache. It must
            // have at most one virtual directory, and no other application may sit below its path.
            // The IIS entry and every matching applicationHost location are then removed in one
            // commit, the caches are reloaded, and empty leftover folders are pruned.
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyApplication] The application to be destroyed must be specified.");
                throw new ArgumentNullException("application");
            }

            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyApplication] The applications web site property must be specified.");
                throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgImproperApplication, "Website"));
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.DestroyApplication] Site: '{0}' Application: '{1}'.", application.WebSite == null ? "(null)" : application.WebSite.Name, application.VirtualPath);

            // Reloading before the lookup makes the checks below run against current IIS state,
            // not whatever the caller's copy holds.
            Reload();

            WebApplication8.Validate(application);

            
            // From here on the caller's object is replaced by the cached record, so
            // VirtualDirectories and WebSite.Applications come from the rebuilt cache.
            application = FindApplication(application.WebSite.Id, application.VirtualPath);

            WebApplication8.Validate(application);

            // An application normally carries its root "/" virtual directory, so a count above one
            // means extra directories, and those block deletion.
            if (application.VirtualDirectories.Count > 1)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyApplication] Cannot destroy application at: {0} as it has virtual directories.", application.VirtualPath);
                throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgCannotDeleteApplication, application.VirtualPath));
            }

            // IsVirtualPathChild is called with this application as the parent. In the same site,
            // deleting "/u/XenApp" fails while "/u/XenApp/Web" exists.
            if (application.WebSite.Applications.Any(otherApp => IsVirtualPathChild(application.VirtualPath, otherApp.VirtualPath) && !otherApp.VirtualPath.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase)))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyApplication] Cannot destroy application at: {0} as it overlaps another web application.", application.VirtualPath);
                throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgCannotDeleteApplication, application.VirtualPath));
            }

            // Folder and path are kept in locals because pruning needs them after the second
            // Reload, once this cached record is out of date.
            string folderToBeDestroyed = application.Folder;

            string appVirtualPath = application.VirtualPath;

            using (ServerManager iis = new ServerManager())
            {
                Microsoft.Web.Administration.Site iisSite = iis.GetIisSite(application.WebSite.Id);

                if (iisSite == null)
                {
                    IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyApplication] Web Site: {0} not found in the Server Manager.", application.VirtualPath);
                    throw new ArgumentOutOfRangeException("application", String.Format(Resources.ExMsgWebSiteNotFound, application.WebSite.Id));
                }

                // Walks backwards and removes only the first case-insensitive match, then stops;
                // if IIS has no such entry the collection is left unchanged.
                for (int i = iisSite.Applications.Count - 1; i >= 0; i--)
                {
                    if (iisSite.Applications[i].Path.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase) == false)
                        continue;

                    iisSite.Applications.RemoveAt(i);
                    break;
                }

                // Remove the authentication and autorization sections that were in applicationHost.config 
                // as the developer may have enabled anonymous/basic authentication for that application. 
                // This causes compat issue with IIS ACLs.
                string locationPath = string.Format("{0}{1}", application.WebSite.Name, application.VirtualPath);

                // GetLocationPaths returns an array, so deleting entries inside the loop does not
                // disturb the enumeration. ContainsLocation, called on "site name + virtual path",
                // decides which entries are removed.
                Configuration config = iis.GetApplicationHostConfiguration();
                string[] locationPaths = config.GetLocationPaths();
                foreach (string path in locationPaths.Where(locationPath.ContainsLocation))
                {
                    iis.DeleteLocationPath(path);
                }

                iis.CommitChanges();
                IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.DestroyApplication] Application at: '{0}' has been deleted from site '{1}'.", application.VirtualPath, application.WebSite.Name);
            }

            // This reload must come before pruning. RemoveUnusedPhysicalFolders keeps any folder
            // whose virtual path is a prefix of a cached application's path, and the deleted
            // application would otherwise still match itself.
            Reload();

            // Now remove all the unused non-link folders within the site that are created
            // when the application was created.
            var toRebuildSite = FindSite(application.WebSite.Id);
            // FindSite on the rebuilt cache supplies the site object whose default folder
            // structure decides which folders are tried.
            this.RemovePhysicalFoldersForApplication(toRebuildSite, folderToBeDestroyed, appVirtualPath);
        }

        /// <summary>
        /// removes all the physical folders for an application being destroyed.
        /// </summary>
        /// <param name="webSite">The web site.</param>
        /// <param name="applicationFolder">The application folder.</param>
        /// <param name="applicationVirtualPath">The application virtual path.</param>
        public override void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder, string applicationVirtualPath)
        {
            // Maps candidate physical folders to their virtual paths: first the application's own
            // folder, then each intermediate folder from the default structure.
            // RemoveUnusedPhysicalFolders deletes the unused, empty ones and returns their virtual
            // paths so the matching location entries can be dropped.
            var dirDictionary = new Dictionary<string, string>();
            dirDictionary.Add(applicationFolder, applicationVirtualPath);
            List<string> dummyFolders;
            string siteFolder;
            string sitePhysicalPath;
            WebSite8.GetDefaultFolderStructure(webSite, applicationVirtualPath, out dummyFolders, out siteFolder, out sitePhysicalPath);
            if ( sitePhysicalPath.EndsWith("\\") )
            {
                sitePhysicalPath = sitePhysicalPath.TrimEnd(new char[]{'\\'});
            }

            // now combine all the paths beneath the parent known
            foreach (var path in dummyFolders)
            {
                var combinedPath = string.Format(@"{0}{1}", sitePhysicalPath, path.Replace("/", "\\"));
                string dummyValue;
                // The default dictionary comparer is case-sensitive. This check stops Add from
                // throwing when an intermediate folder equals the application folder exactly, and
                // the first mapping is kept.
                if ( !dirDictionary.TryGetValue(combinedPath, out dummyValue)) 
                {
                    dirDictionary.Add(combinedPath, path);
                }
            }

            // The returned strings are virtual paths (the dictionary values), not physical
            // folders.
            IEnumerable<string> deletedPhysicalFolders = RemoveUnusedPhysicalFolders(dirDictionary);

            // Now remove the authentication settings in appHost.config for all the corresponding locations that 
            // were deleted as part of the previous operation
            using (var iis = new ServerManager())
            {
                // For each deleted folder the location "site name + virtual path" is removed, and
                // all removals are committed together once.
                foreach (var folder in deletedPhysicalFolders)
                {
                    string locationPath = string.Format("{0}{1}", webSite.Name, folder);
                    iis.DeleteLocationPath(locationPath);
                }
                iis.CommitChanges();
            }
        }

        /// <summary>
        /// Method to create a new Application Pool
        /// </summary>
        /// <param name="appPoolName">Name of the ApplicationPool to be created</param>
        /// <param name="ntAccountName">The NT account name under which the App Pool should be created</param>
        /// <param name="password">Password for the NT account name</param>
        /// <returns>An instance of IAppPool object for the created Application pool</returns>
        /// <exception cref="AppPoolAlreadyExistsException">Thrown when a v4.0 apppool with the same name as appPoolName is already present</exception>
        public override IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password)
        {
            // Null and empty names both throw ArgumentNullException.
            if (string.IsNullOrEmpty(appPoolName))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateAppPool] The app pool name must be specified.");
                throw new ArgumentNullException("appPoolName", Resources.ExMsgUnspecifiedPoolName);
            }

            // Reload app pool collection
            ReloadApplicationPools();

            // The lookup follows a fresh reload, so a pool created outside this class since the
            // last reload is seen.
            IAppPool searchedItem = FindAppPool(appPoolName);


            if (searchedItem != null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateAppPool] An app pool with name: {0} already exists.", appPoolName);
                // An existing pool already on "v4.0" is an error. An existing pool on any other
                // runtime version is not an error; it is reused and converted below.
                if (searchedItem.ManagedRuntimeVersion == @"v4.0")
                {
                    throw new AppPoolAlreadyExistsException(appPoolName);
                }
            }

            using (ServerManager iis = new ServerManager())
            {
                if (searchedItem == null)
                {
                    // A new pool gets the given account and password through the CreateAppPool
                    // extension, then the AlwaysRunning start mode.
                    ApplicationPool appPool = iis.CreateAppPool(appPoolName, ntAccountName, password);
                    appPool.SetAttributeValue(AppPoolStartMode, AlwaysRunning);

                }
                else
                {
                    // The app pool already exist, but perhaps not configured for v4.0, update it:
                    iis.ApplicationPools[searchedItem.Name].Stop();
                    // The runtime version is compared and set as the exact string "v4.0". The Stop
                    // on the line above acts on the running pool at once, before the commit.
                    iis.ApplicationPools[searchedItem.Name].ManagedRuntimeVersion = "v4.0";
                }

                iis.CommitChanges();
                // Runs after the commit, so the pool is started with the committed settings; for a
                // converted pool this follows the Stop above.
                iis.EnsureAppPoolStarted(appPoolName);
            }

            // Reload app pool collection again - since a new pool was created
            ReloadApplicationPools();
            
            // A second reload then supplies the returned record, which now includes a newly
            // created pool.
            return FindAppPool(appPoolName);
        }

        #endregion


        #region Site

        /// <summary>
        /// 
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public override string GetSiteRedirect(long siteId)
        {
            // Existence is checked in the cache, which holds only running web sites, so a stopped
            // site throws here even though IIS has it.
            IWebSite websiteToCheck = FindSite(siteId);

            if (websiteToCheck == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetSiteRedirect] The site {0} does not exist.", siteId);
                throw new ArgumentOutOfRangeException("siteId", string.Format(Resources.ExMsgWebSiteNotFound, siteId));
            }

			using (ServerManager iis = new ServerManager())
			{
				// GetWebConfiguration by site name reads the site's effective httpRedirect
				// section, so a destination inherited from a parent level can come back here too.
				Configuration config = iis.GetWebConfiguration(websiteToCheck.Name);
				ConfigurationSection redirectSection = config.GetSection("system.webServer/httpRedirect");
				return (string)redirectSection["destination"];
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="destination"></param>
        public override void SetSiteRedirect(long siteId, string destination)
        {
            IWebSite websiteToCheck = FindSite(siteId);

            if (websiteToCheck == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetSiteRedirect] The site {0} does not exist.", siteId);
                throw new ArgumentOutOfRangeException("siteId", string.Format(Resources.ExMsgWebSiteNotFound, siteId));
            }

			using (ServerManager iis = new ServerManager())
			{
                Configuration config = iis.GetWebConfiguration(websiteToCheck.Name);
				ConfigurationSection redirectSection = config.GetSection("system.webServer/httpRedirect");
                // A null or empty destination removes the site's own httpRedirect settings through
                // RevertToParent, so the site falls back to inherited values.
                if (string.IsNullOrEmpty(destination))
                {
                    redirectSection.RevertToParent();
                }
                else
                {
                    // A non-empty destination writes the destination and switches on enabled and
                    // childOnly together.
                    redirectSection["destination"] = destination;
                    redirectSection["enabled"] = true;
                    redirectSection["childOnly"] = true;
                }
				iis.CommitChanges();
			}
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="siteId"></param>
		/// <param name="virtualPath"></param>
		/// <returns></returns>
		public override bool CheckIfVirtualPathIsFree(long siteId, string virtualPath)
		{
			// Bad arguments throw, but a site missing from the cache, a path that is not free, or
			// a target folder that already exists each return false.
			if (siteId <= 0)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CheckIfVirtualPathIsFree] The site id must be >= 0.");
				throw new ArgumentOutOfRangeException("siteId", Resources.ExMsgWebSiteIdGtZero);
			}

			if (string.IsNullOrEmpty(virtualPath))
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CheckIfVirtualPathIsFree] The virtual path must be specified");
				throw new ArgumentOutOfRangeException("virtualPath", Resources.ExMsgVirtualPathMustBeSpecified);
			}

			if (virtualPath.Equals(@"/", StringComparison.OrdinalIgnoreCase))
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CheckIfVirtualPathIsFree] '/' is not allowed for the virtual path parameter.");
				throw new ArgumentOutOfRangeException("virtualPath", Resources.ExMsgRootInUse);
			}

			IWebSite webSite = FindSite(siteId);

			if (webSite == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CheckIfVirtualPathIsFree] The site {0} does not exist.", siteId);
				return false;
			}

			List<string> dummyFolders = new List<string>();
			string parentPath = string.Empty, parentVirtualPath = string.Empty, pathToBeCreated = string.Empty;

			// This is the same WebSite8 check that CreateApplication runs. The extra folder test
			// mirrors CreateApplication's throw when the computed physical path already exists, so
			// true here means a CreateApplication call with no folderPath should pass both checks.
			if (WebSite8.CheckIfVirtualPathIsFree(webSite, virtualPath, ref dummyFolders,
												ref parentPath, ref parentVirtualPath, ref pathToBeCreated))
			{
				if (Directory.Exists(pathToBeCreated))
				{
					IisTracer.Tracer.WriteError("[IIS8.WebManager8.CheckIfVirtualPathIsFree] The physical path: {0} is in use", pathToBeCreated);
					return false;
				}

				return true;
			}

			return false;
		}

        /// <summary>
        /// Reads the IIS components key under HKLM read-only. Returns true when either the "ASPNET"
        /// or the "ASPNET45" value is a non-zero DWORD, and false when the key is missing or
        /// neither value qualifies.
        /// </summary>
        public override bool GetAspNetEnabled()
        {
            // All we want to know is if ASP Net is enabled - we are not interested in the framework bit-ness
            using (RegistryKey serviceInstalled = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp\Components", false))
            {
                // If the key cannot be found then the information is there is not a lot we can do
                if (serviceInstalled == null)
                {
                    IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetAspNetEnabled] The IIS 8 components registry key could not be found!");
                    return false;
                }

                using (serviceInstalled)
                {
                    // `as int?` yields null for a missing value and for one of another type, such
                    // as a string, which counts as not installed.
                    int? isFramework32BitInstalled = serviceInstalled.GetValue("ASPNET") as int?;
                    int? isFramework64BitInstalled = serviceInstalled.GetValue("ASPNET45") as int?;

                    bool f32BitInstalled =
                        isFramework32BitInstalled.HasValue && isFramework32BitInstalled.Value != 0;
                    bool f64BitInstalled =
                        isFramework64BitInstalled.HasValue && isFramework64BitInstalled.Value != 0;

                    bool result = f32BitInstalled || f64BitInstalled;
                    IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.GetAspNetEnabled] ASP Net installed: {0}", result);
                    return result;
                }
            }
        }

        #region locationsPaths
        /// <summary>
        /// Removes the location paths that contain the specified paths.
        /// </summary>
        /// <param name="webSite">The web site.</param>
        /// <param name="paths">The paths of the locations to remove from the <paramref name="webSite"/>.</param>
        public override void RemoveLocationPaths(IWebSite webSite, IList<string> paths)
        {
            // Every path must be well formed; the first bad one throws inside the using block
            // before CommitChanges runs. Matching ignores case but is otherwise exact: "site name
            // + path" must equal an existing location path, unlike the ContainsLocation test in
            // RemoveLocationPathsForVirtualPath.
            if (webSite == null)
            {
                throw new ArgumentNullException("webSite");
            }
            if (paths == null)
            {
                throw new ArgumentNullException("paths");
            }
            IisTracer.Tracer.WriteError("[IIS8.WebManager8.RemoveLocationPaths] Removing {0} paths", paths.Count);
            using (ServerManager iis = new ServerManager())
            {
                Configuration cfg = iis.GetApplicationHostConfiguration();
                // The location list is read once before the loop, so entries deleted in the loop
                // are not looked up again.
                string[] locationPaths = cfg.GetLocationPaths();
                foreach (string path in paths)
                {
                    if (!path.IsWellFormedVirtualPath())
                    {
                        IisTracer.Tracer.WriteError("[IIS8.WebManager8.RemoveLocationPaths] Path: '{0}' is not well formed.", path);
                        throw new ArgumentOutOfRangeException("paths", String.Format(Resources.ExMsgIllFormedVirtualPath, path));
                    }
                    string locationPath = string.Format("{0}{1}", webSite.Name, path);
                    if (locationPaths.Contains(locationPath, StringComparer.OrdinalIgnoreCase))
                    {
                        IisTracer.Tracer.WriteError("[IIS8.WebManager8.RemoveLocationPaths] Removing path: '{0}'", locationPath);
                        iis.DeleteLocationPath(locationPath);
                    }
                }
                iis.CommitChanges();
            }
            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.RemoveLocationPaths] Completed");
        }

        /// <summary>
        /// Removes all location paths that contain the specified virtual path
        /// </summary>
        /// <param name="webSite"></param>
        /// <param name="virtualPath"></param>
        public override void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath)
        {
            // Unlike RemoveLocationPaths, this takes one path and removes every location that
            // ContainsLocation matches for "site name + virtual path", such as "MySite/u/app". The
            // array from GetLocationPaths is a snapshot, so deleting inside the loop does not
            // disturb it.
            if (webSite == null)
            {
                throw new ArgumentNullException("webSite");
            }
            if (virtualPath == null)
            {
                throw new ArgumentNullException("virtualPath");
            }
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.RemoveLocationPathsForVirtualPath] Path: '{0}' is not well formed.", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath", String.Format(Resources.ExMsgIllFormedVirtualPath, virtualPath));
            }
            string locationPath = string.Format("{0}{1}", webSite.Name, virtualPath);  

            using (ServerManager iis = new ServerManager())
            {
                Configuration cfg = iis.GetApplicationHostConfiguration();
                string[] locationPaths = cfg.GetLocationPaths();
                foreach (string path in locationPaths.Where(locationPath.ContainsLocation ))
                {
                    iis.DeleteLocationPath(path);
                }
                iis.CommitChanges();
            }
        }
        #endregion // location paths

        #endregion


        #region Virtual Directory

		 #region Virtual Dir

		/// <summary>
		/// Adds a virtual directory under an existing application and returns the record from the
		/// rebuilt cache. virtualPath is relative to the application, so "/docs" under "/u/app"
		/// gets AbsoluteVirtualPath "/u/app/docs". The new record is also appended to the caller's
		/// webApp.VirtualDirectories.
		/// </summary>
		public override IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string physicalPath)
		{

			if (webApp == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateVirtualDirectory] The web application must be specified");
				throw new ArgumentNullException("webApp");
			}

			if (!virtualPath.IsWellFormedVirtualPath())
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateVirtualDirectory] The virtual path: {0} is not well formed", virtualPath);
				throw new ArgumentOutOfRangeException("virtualPath");
			}

			// "/" is the application's own root virtual directory, so only paths below it are
			// accepted.
			if (@"/".Equals(virtualPath))
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateVirtualDirectory] The virtual path: '/' is not allowed");
				throw new ArgumentOutOfRangeException("virtualPath");
			}

			// Path.IsPathRooted accepts forms such as "C:\data" and rejects relative ones such as
			// "data\docs".
			if (string.IsNullOrEmpty(physicalPath) || !Path.IsPathRooted(physicalPath))
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateVirtualDirectory] The physical path: {0} in invalid", physicalPath);
				throw new ArgumentOutOfRangeException("physicalPath");
			}

			// Only the site cache is rebuilt, because pools play no part here.
			ReloadWebSites();

			IWebApplication webApplication = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);

			if (webApplication == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateVirtualDirectory] Could not find web application at: {0} in site: {1}", webApp.VirtualPath, webApp.WebSite.Name);
				throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
			}


			using (ServerManager serverManager = new ServerManager())
			{
				// The extension receives the caller's webApp, not the cached one; the lookup above
				// only proves that the application exists.
				serverManager.CreateVirtualDirectory(webApp, virtualPath, physicalPath);
				serverManager.CommitChanges();

			}

			ReloadWebSites();

			IWebApplication app = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);
			// The match is exact and case-sensitive on the app-relative path, and First throws
			// InvalidOperationException if the rebuilt cache has no such directory.
			IVirtualDirectory virtualDirectory = app.VirtualDirectories.First((x => x.VirtualPath.Equals(virtualPath)));
			// The caller's copy is updated so it matches IIS without another lookup.
			webApp.VirtualDirectories.Add(virtualDirectory);
			return virtualDirectory;
		}

		/// <summary>
		/// Removes a virtual directory from IIS and from the caller's webApp copy. Unlike
		/// CreateVirtualDirectory, it checks webApp.WebSite before using it.
		/// </summary>
		public override void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath)
		{
			if (webApp == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyVirtualDirectory] The web application must be specified");
				throw new ArgumentNullException("webApp");
			}

			if (webApp.WebSite == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyVirtualDirectory] The web application site property must be specified");
				throw new ArgumentOutOfRangeException("webApp");
			}

			if (!virtualPath.IsWellFormedVirtualPath())
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyVirtualDirectory] The virtual path: {0} is not well formed", virtualPath);
				throw new ArgumentOutOfRangeException("virtualPath");
			}

			if (@"/".Equals(virtualPath))
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyVirtualDirectory] The virtual path: '/' is not allowed");
				throw new ArgumentOutOfRangeException("virtualPath");
			}

			ReloadWebSites();

			IWebApplication webApplication = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);


			if (webApplication == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.DestroyVirtualDirectory] The web application could not be found at: {0} in site {1}", webApp.VirtualPath, webApp.WebSite.Name);
				throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
			}


			// The directory is taken from the caller's copy before the IIS change so that the same
			// object can be removed from that copy afterwards. First throws
			// InvalidOperationException, before anything is destroyed, when the copy has no exact
			// case-sensitive match.
			IVirtualDirectory virtualDirToBeRemoved = webApp.VirtualDirectories.First((x => x.VirtualPath.Equals(virtualPath)));

			using (ServerManager serverManager = new ServerManager())
			{
				serverManager.DestroyVirtualDirectory(webApp, virtualPath);
				serverManager.CommitChanges();

			}

			ReloadWebSites();

			if (virtualDirToBeRemoved != null)
			{
				webApp.VirtualDirectories.Remove(virtualDirToBeRemoved);
			}
		}

		 #endregion // virtualdir


		 #endregion // virutal directory

        #endregion public methods


        #region PrivateMethods

        /// <summary>
        /// Checks if childVirtualPath is a child of parentVirtualPath or not
        /// </summary>
        /// <example>
        /// /u/XenApp/Web is a child of /u/XenApp -> true
        /// /u/XenApp is a child of /u/XenApp -> false
        /// /u is a child of /u/XenApp -> false
        /// /u/Xen is a child of /u/XenApp -> false
        /// /u/c is a child of /u/Component -> false
        /// </example> 
        /// <param name="parentVirtualPath">virtualPath of the parent</param>
        /// <param name="childVirtualPath">virtualPath if the child</param>
        /// <returns></returns>
        private static bool IsVirtualPathChild(string parentVirtualPath, string childVirtualPath)
        {
            // Both paths are split into segments with empty pieces dropped, so "/u//XenApp/" and
            // "/u/XenApp" give the same segments.
            string[] parent = parentVirtualPath.Trim(new[] { '/' }).Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            string[] child = childVirtualPath.Trim(new[] { '/' }).Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

            //Root can't be parent
            if (parentVirtualPath == "/")
                return false;

            // The child needs strictly more segments, and every parent segment must then equal the
            // child segment at the same index, ignoring case; "/u/XenApp" with "/U/xenapp/Web"
            // gives true.
            if (child.Length <= parent.Length)
                return false;

            return !parent.Where((t, i) => !t.Equals(child[i], StringComparison.OrdinalIgnoreCase)).Any();
        }

        /// <summary>
        /// Takes a map from physical folder to virtual path, deletes the unused empty folders and
        /// returns the virtual paths of those deleted. It works in three steps: drop candidates
        /// still used by any cached site, order the rest deepest first, then delete each one that
        /// exists and is empty.
        /// </summary>
        private IEnumerable<string> RemoveUnusedPhysicalFolders(Dictionary<string, string> directories)
        {
            

            // Find all the physical folders that are associated with virtual dirs and/or applications
            List<string> physicalFoldersUsedByVirtualDirs = new List<string>();
            List<string> deletedPhysicalFolders = new List<string>();

            foreach (KeyValuePair<string, string> kvp in directories)
            {
                foreach (IWebSite webSite in WebSites)
                {
                    bool isParent = false;
                    foreach (IWebApplication app in webSite.Applications)
                    {
                        // This StartsWith is case-sensitive, culture-aware and not segment-aware:
                        // candidate "/u" is kept for an application at "/u/app" and also for one
                        // at "/ux".
                        if (app.VirtualPath.StartsWith(kvp.Value))
                        {
                            physicalFoldersUsedByVirtualDirs.Add(kvp.Key);
                            isParent = true;
                            break;
                        }
                        // Copy of the loop variable that the lambda below captures.
                        KeyValuePair<string, string> kvp1 = kvp;
                        // A virtual directory also keeps the candidate when its physical path
                        // starts with the folder, or when its app-relative virtual path starts
                        // with the candidate's virtual path.
                        if (app.VirtualDirectories.Any(virtualDirectory => virtualDirectory.PhysicalPath.StartsWith(kvp1.Key) ||
                            virtualDirectory.VirtualPath.StartsWith(kvp1.Value)))
                        {
                            physicalFoldersUsedByVirtualDirs.Add(kvp.Key);
                            isParent = true;
                            break;
                        }
                    }
                    // Stops scanning further sites once this candidate is known to be in use, so
                    // each key is added to the list at most once.
                    if (isParent)
                        break;
                }
            }

            // Removed the physical folders from the directories list which are no longer needed
            foreach (string key in physicalFoldersUsedByVirtualDirs)
            {
                // The removal happens after the scan because changing the dictionary while
                // enumerating it would throw.
                directories.Remove(key);
            }

            List<string> physicalFolders = directories.Keys.ToList();

            // Developer may use parallel folders build@1234 and build@1236 etc. Set the list to the folder 
            // with shallowest virtual path. So the list will first have builds then build@123 folders.
            // This will ensure we delete the deepest physical folders first and then the shallow folders.

            physicalFolders.Sort(CompareDirectoryNames);
            // Ascending order puts a parent before its subfolders ("c:\a" < "c:\a\b"), so
            // reversing it puts the deepest folders first.
            physicalFolders.Reverse();

            // Loop through physical folders and prune all the empty folders that are left out (see above set of steps to create them)

            // I don't want to delete solo folders as it causes invalid operation for IIS Server manager
            // when recreating these same folders later on so I make sure they're not a direct parent of a
            // virtual directory or application (see above for that removal section)
            var foldersToRemove = 
                from folder in physicalFolders
                where Directory.Exists(folder)
                let structure = new {folder, dirs = Directory.GetDirectories(folder), files = Directory.GetFiles(folder)}
                where structure.dirs.Length == 0 && structure.files.Length == 0
                select structure.folder;

            // The query is deferred, so existence and emptiness are tested for each folder only
            // when the loop reaches it. A parent emptied by deleting its child earlier in this
            // loop therefore qualifies in turn.
            foreach (string folder in foldersToRemove)
            {
                IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.RemoveUnusedPhysicalFolders] Deleting directory: '{0}'.", folder);
                // The delete is non-recursive; the emptiness test above means only empty folders
                // get this far.
                Directory.Delete(folder, false);

                // The value stored is the virtual path, which callers turn into location paths to
                // remove.
                deletedPhysicalFolders.Add(directories[folder]);
            }
            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.RemoveUnusedPhysicalFolders] Deleted all the unassociated unlinked physical folders");
            return deletedPhysicalFolders;
        }


        /// <summary>
        /// Compares two directory names ordinally, ignoring case
        /// </summary>
        /// <param name="dir1Name"></param>
        /// <param name="dir2Name"></param>
        /// <returns></returns>
        private static int CompareDirectoryNames(string dir1Name, string dir2Name)
        {
            // Both names are lower-cased with the current culture, then compared ordinally; "C:\A"
            // against "c:\a\B" compares "c:\a" with "c:\a\b" and gives a negative result.
            dir1Name = dir1Name.ToLower();
            dir2Name = dir2Name.ToLower();

            return String.CompareOrdinal(dir1Name, dir2Name);
        }

        private static NTAccount ParseAppPoolAccount(ApplicationPool pool)
        {
            // Maps the pool identity to an NTAccount. Built-in identities go through their
            // well-known SIDs, a specific user is taken by its configured name, and
            // ApplicationPoolIdentity becomes "IIS APPPOOL\" plus the pool name. A null pool, a
            // missing process model, an empty user name or an unknown type gives null.
            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.ParseAppPoolAccount] Start...");
            try
            {
                // ACCOUNT
                if (pool == null)
                {
                    IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.ParseAppPoolAccount] Application pool is null, return null");
                    return null;
                }

                if (pool.ProcessModel == null)
                {
                    IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.ParseAppPoolAccount] Failed to find the ProcessModel for app pool: '{0}', return null", pool.Name);
                    return null;
                }

                NTAccount ntaccount = null;
                switch (pool.ProcessModel.IdentityType)
                {
                    case ProcessModelIdentityType.LocalSystem:

                        // Translate turns the SID into the account name the local system reports
                        // for it, not a fixed spelling.
                        ntaccount = (
                            new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Translate(
                                typeof (NTAccount)) as NTAccount);
                        break;
                    case ProcessModelIdentityType.LocalService:
                        ntaccount =
                            (new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null).Translate(typeof (NTAccount)) as
                             NTAccount);
                        break;
                    case ProcessModelIdentityType.NetworkService:
                        ntaccount =
                            (new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Translate(typeof (NTAccount)) as
                             NTAccount);
                        break;
                    case ProcessModelIdentityType.SpecificUser:
                        string userName = pool.ProcessModel.UserName;
                        if (String.IsNullOrEmpty(userName))
                        {
                            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.ParseAppPoolAccount] Unable to find user: '{0}'", pool.ProcessModel.UserName);
                        }
                        else
                        {
                            ntaccount = new NTAccount(userName);
                        }
                        break;
                    case ProcessModelIdentityType.ApplicationPoolIdentity:
                        // Pool "Sales" gives "IIS APPPOOL\Sales"; no SID lookup is made for this
                        // identity type.
                        ntaccount = new NTAccount(string.Format(@"IIS APPPOOL\{0}", pool.Name));
                        break;
                    default:
                        IisTracer.Tracer.WriteError("[IIS8.WebManager8.ParseAppPoolAccount] The AppPoolIdentityType with value: '{0}' is unknown!", pool.ProcessModel.IdentityType);
                        break;
                }
                IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.ParseAppPoolAccount] The user account for \"{0}\" is \"{1}\"", pool.Name,
                    (ntaccount == null) ? "null" : ntaccount.Value);

                return ntaccount;
            }
            catch (Exception ex)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.ParseAppPoolAccount] Failed to parse the account name for an app pool due to the exception: \"{0}\"", ex.Message);
                // The exception is rethrown after logging, so a failure here, such as a SID that
                // Translate cannot map, aborts the whole ReloadApplicationPools call.
                throw;
            }
        }

        /// <summary>
        /// Clears and reloads the application pool cache
        /// </summary>
        /// 
        private void ReloadApplicationPools()
        {
            // The cache is cleared before IIS is read, so if reading any pool throws, the cache is
            // left holding only the pools added up to that point.
            AppPools.Clear();

            using (ServerManager iis = new ServerManager())
            {
                foreach (ApplicationPool appPool in iis.ApplicationPools)
                {
                    // Each record is a detached copy holding name, parsed account, mapped identity
                    // type and managed runtime version.
                    AppPools.Add(new AppPoolBase
                        {
                            Name = appPool.Name,
                            Account = ParseAppPoolAccount(appPool),
                            IdentityType = MapIdentityType(appPool.ProcessModel.IdentityType),
                            ManagedRuntimeVersion = appPool.ManagedRuntimeVersion
                        });
                }
            }
        }

        private static IdentityType MapIdentityType(
            ProcessModelIdentityType pmIdentityType)
        {
            // The five known identity types map one to one; any other value becomes
            // ApplicationPoolIdentity, whereas ParseAppPoolAccount gives a null account for the
            // same case.
            switch (pmIdentityType)
            {
                case ProcessModelIdentityType.LocalService:
                    return IdentityType.LocalService;
                case ProcessModelIdentityType.LocalSystem:
                    return IdentityType.LocalSystem;
                case ProcessModelIdentityType.ApplicationPoolIdentity:
                    return IdentityType.ApplicationPoolIdentity;
                case ProcessModelIdentityType.NetworkService:
                    return IdentityType.NetworkService;
                case ProcessModelIdentityType.SpecificUser:
                    return IdentityType.SpecificUser;
                default:
                    return IdentityType.ApplicationPoolIdentity;
            }
        }

		private static X509Certificate2 GetServerCertificate(Binding binding)
		{
			// Returns null for non-https bindings and for https bindings with no certificate hash.
			// The binding's store name is parsed, with the personal store My used when parsing
			// fails. The search always runs in LocalMachine, by the thumbprint that
			// Util.HashToThumbprint builds from the hash.
			if (binding.Protocol != Uri.UriSchemeHttps)
			{
				return null;
			}

			// no cert
			if (binding.CertificateHash == null)
			{
				return null;
			}

			StoreName storeName;
			if (!Util.TryParseStoreName(binding.CertificateStoreName, out storeName))
			{
				storeName = StoreName.My;
			}

			// preferred way to find a cert...
			return Util.GetCertificate(storeName, StoreLocation.LocalMachine, Util.HashToThumbprint(binding.CertificateHash));
		}


        /// <summary>
        /// Builds the binding record with a hostname chosen in this order: the name derived from
        /// the certificate (https with a certificate found), then the binding's host, then the
        /// machine host name. HostSource records which source supplied it.
        /// </summary>
        private static IWebSiteBinding CreateHttpBinding(Binding binding)
        {
            if (binding == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateHttpBinding] The binding must be specified");
                throw new ArgumentNullException("binding");
            }

            if (binding.Protocol != Uri.UriSchemeHttp && binding.Protocol != Uri.UriSchemeHttps)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateHttpBinding] The binding protocol is invalid: {0}, must be http ot https", binding.Protocol);
                throw new ArgumentOutOfRangeException("binding");
            }


            // try to get the cert first

            string bindingProtocol = binding.Protocol;

            // The certificate is fetched only for https, and stays null when the hash is missing
            // or no matching certificate is found.
            X509Certificate2 cert = (binding.Protocol == Uri.UriSchemeHttps ? GetServerCertificate(binding) : null);

			String hostname = null;

			// Find a default hostname - look at binding hostname, then the certificate subject name commonName (CN) or subjectAlternativeName
			// If nothing, then use the machine hotname
			// If certificate requested but missing use http
			WebSiteBindingHostnameSource source = default(WebSiteBindingHostnameSource);
			// An https binding whose certificate is not found keeps Protocol "https" in the
			// record, but its BaseUrl is built with http.
			if (binding.Protocol == Uri.UriSchemeHttps)
			{
				// Use the certificate hostname if we can
				if (cert != null)
				{
					// Only a non-empty derived name counts; an empty one falls through to the
					// binding host below.
					hostname = GetHostnameDerivedFromCertificate(cert);
					if (!string.IsNullOrEmpty(hostname))
						source = WebSiteBindingHostnameSource.Certificate;
				}
				else
				{
					// no cert specified, using http instead
					bindingProtocol = Uri.UriSchemeHttp;
				}
			}

            // Use the IIS binding name if we don't have something by now
			if (String.IsNullOrEmpty(hostname) && ( ! String.IsNullOrEmpty(binding.Host) ) )
			{
				hostname = binding.Host;
				source = WebSiteBindingHostnameSource.BindingInformation;
			}

			// remove any [ or ] from the hostname - it's a formatting thing needed for ipv6 that came from the g/i hostfile
			if ( !String.IsNullOrEmpty(hostname) && hostname.StartsWith("[") && hostname.EndsWith("]"))
			{
				// "[fe80::1]" becomes "fe80::1"; a name taken from the certificate is stripped the
				// same way.
				hostname = hostname.Substring(1, hostname.Length - 2);
			}

			// Use the machine host name if we don't have something by now
			if (String.IsNullOrEmpty(hostname))
			{
				hostname = GetMachineHostName();
				source = WebSiteBindingHostnameSource.MachineName;
			}

			// BaseUrl uses the possibly downgraded scheme, the chosen hostname and the endpoint
			// port, and the same port is stored as a uint.
			var baseUrl = GetBaseUrl(bindingProtocol, hostname, binding.EndPoint.Port);
			IisTracer.Tracer.WriteVerbose(string.Format(@"[IIS8.WebManager8.CreateHttpBinding] Binding information created - Info: ""{0}"" Protocol: ""{1}"" Host: ""{2}"" HostSource: ""{3}"" Port: ""{4}"" BaseURL: ""{5}""", binding.BindingInformation, binding.Protocol, hostname, source, binding.EndPoint.Port, baseUrl));
            return new WebSiteBindingBase
                       {
                           Information = binding.BindingInformation, 
                           Protocol = binding.Protocol, 
                           Host = hostname, 
                           HostSource = source, 
                           Port = (uint)binding.EndPoint.Port,
                           BaseUrl = baseUrl,
						   Certificate = cert
                       };
        }

        private static IList<IWebSiteBinding> GetSiteBindingCollection(Microsoft.Web.Administration.Site site)
        {
            // Bindings other than http and https are filtered out first, so CreateHttpBinding's
            // protocol check never throws for calls made from here.
            return
                site.Bindings.Where(binding => binding.Protocol == Uri.UriSchemeHttp || binding.Protocol == Uri.UriSchemeHttps)
                    .Select(binding => CreateHttpBinding(binding)).ToList();
        }

        private static List<IVirtualDirectory> GetVirtualDirectories(
            Microsoft.Web.Administration.Application application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetVirtualDirectories] The web application must be specified.");
                throw new ArgumentNullException("application");
            }

            // AbsoluteVirtualPath joins the application path and the directory path, dropping any
            // part that is "/". App "/u/app" with directory "/" gives "/u/app", app "/" with
            // "/docs" gives "/docs", and the root directory of the root application gives an empty
            // string.
            return
                application.VirtualDirectories.Select(
                    virtualDirectory =>
                    new VirtualDirectoryBase
                        {
                            VirtualPath = virtualDirectory.Path,
                            PhysicalPath = virtualDirectory.PhysicalPath,
							AbsoluteVirtualPath = string.Format("{0}{1}", application.Path.Equals(@"/") ? string.Empty : application.Path, virtualDirectory.Path.Equals(@"/") ? string.Empty : virtualDirectory.Path)
                        } as IVirtualDirectory).ToList();
        }

        private static string GetDefaultAppPoolName(Microsoft.Web.Administration.Site site)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetDefaultAppPoolName] The web site must be specified.");
                throw new ArgumentNullException("site");
            }

            // Most of the time it's true - unless a default app was deleted
            var app = site.Applications.FirstOrDefault(app1 => app1.Path.Equals(@"/"));
            // Returns an empty string, not null, when the site has no root "/" application; that
            // value becomes WebSite8.DefaultApplPoolName.
            if (app == null)
                return string.Empty;

            return app.ApplicationPoolName;
        }
        
		private static string GetRootPhysicalPath(Microsoft.Web.Administration.Application application)
		{
			if (application == null)
			{
				IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetRootPhysicalPath] The application must be specified.");
				throw new ArgumentNullException("application");
			}

			var vd = application.VirtualDirectories.FirstOrDefault(vd1 => vd1.Path.Equals(@"/"));
			if (vd == null)
				return string.Empty;

			// Expanded so that a stored value such as "%SystemDrive%\inetpub\wwwroot" becomes a
			// usable path for the Directory checks elsewhere; a missing root directory yields an
			// empty string.
			return Environment.ExpandEnvironmentVariables(vd.PhysicalPath);
		}

        private static string GetAppNameFromAppPath(string path, string defaultName)
        {
            // Returns the last non-empty segment, so "/u/XenApp" gives "XenApp". "/" has no
            // segments and yields defaultName, which GetWebApplications passes as the site name.
            var lookup = path.Split(new char[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            if (lookup.Length == 0)
                return defaultName;

            return lookup[lookup.Length - 1];
        }

        private static List<IWebApplication> GetWebApplications(Microsoft.Web.Administration.Site site,
                                                                IWebSite parentWebSite)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetWebApplications] The web site must be specified");
                throw new ArgumentNullException("site");
            }

            if (parentWebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetWebApplications] The parent web site must be specified");
                throw new ArgumentNullException("parentWebSite");
            }

            // Every application gets the same parent object as WebSite, so the records link back
            // to the site built in ReloadWebSites; Folder is the expanded physical path of the
            // root directory.
            return (
                from Microsoft.Web.Administration.Application application in site.Applications
                select new WebApplication8
                           {
                               WebSite = parentWebSite, 
                               AppPool = application.ApplicationPoolName, 
                               VirtualPath = application.Path,
                               Name = GetAppNameFromAppPath(application.Path, site.Name),
                               VirtualDirectories = GetVirtualDirectories(application),
						       Folder = GetRootPhysicalPath(application)
                           } as IWebApplication).ToList();
        }


        /// <summary>
        /// Clears and reloads the web site cache
        /// </summary>
        private void ReloadWebSites()
        {
            // The cache is cleared before IIS is read, so the list is rebuilt from scratch on
            // every call.
            WebSites.Clear();
			using (ServerManager iis = new ServerManager())
			{
                // Add all the available web sites on the machine
				foreach (Microsoft.Web.Administration.Site site in iis.Sites)
                {
                    // Only sites for which IsWebSite() and IsRunning() both hold are cached; the
                    // rest are logged and skipped, so every lookup through this cache misses
                    // stopped sites.
                    if (!(site.IsWebSite() && site.IsRunning()))
                    {
                        IisTracer.Tracer.WriteVerbose("Site: {0} : [{1}] is not a web site or is not running and will be ignored...", site.Id, site.Name);
                        continue;
                    }

					// PhysicalPath is the first non-empty root physical path across the site's
					// applications, in configuration order.
					var newSite = new WebSite8
					              	{
					              		Name = site.Name,
					              		Id = site.Id,
					              		Bindings = GetSiteBindingCollection(site),
					              		DefaultApplPoolName = GetDefaultAppPoolName(site),
					              		PhysicalPath = site.Applications.Select(GetRootPhysicalPath).FirstOrDefault(physicalPath => !string.IsNullOrEmpty(physicalPath))
					              	};
					// Applications are assigned after construction because GetWebApplications
					// needs newSite itself as the parent reference.
					newSite.Applications = GetWebApplications(site, newSite);                                                                   
                    WebSites.Add(newSite);
                }
            }
        }

		#endregion PrivateMethods
    }
}
