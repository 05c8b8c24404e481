/*
 * Wraps feature-state cmdlets so that, when the derived class asks for it, the Windows services
 * and IIS application pools tied to the feature data are stopped before the change and started
 * again afterwards. ProcessRecord first collects the service and pool names, stops them, runs the
 * derived ProcessRecordInternal, and restarts them in a finally block. Every instance shares one
 * static FeatureDataController, which derived classes change and then persist through
 * SaveController. Failures in the main work become PowerShell errors, while failures in a single
 * stop, start or pool lookup step become warnings so the rest of the sequence still runs.
 */
namespace Obrotro.StoreFront.FeatureToggle
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.FeatureData;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    using Obrotro.StoreFront.ConfigurationManager;

    /// <summary>
    ///     This class contains base class for cmdlets operating on the feature state objects.
    /// </summary>
    public abstract partial class FeatureStateCommandBase : SDKCmdletBase
    {
        #region Properties

        /// <summary>
        /// This pool name is always put first in the pool list, ahead of any pools found through
        /// IIS.
        /// </summary>
        private const string RfWebAppPoolName = "Obrotro Receiver for Web";

        /// <summary>
        /// Fixed by the derived constructor; false skips all service discovery, stopping and
        /// starting.
        /// </summary>
        private bool RequiresServiceRestart { get; set; }

        /// <summary>
        /// Windows service names, filled again by SetWindowsServices on every ProcessRecord call.
        /// </summary>
        private List<string> WindowsServices { get; set; }

        private List<string> WebApplicationPools { get; set; }

        /// <summary>
        ///     Gets an instance of FeatureDataController.
        /// </summary>
        protected static FeatureDataController Controller { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Initializes static members of the <see cref="FeatureStateCommandBase"/> class.
        ///     Explicit static constructor to tell C# compiler not to mark type as before field initialization.
        /// </summary>
        static FeatureStateCommandBase()
        {
            // Runs once per process, so every cmdlet instance reads and saves through the same
            // controller object.
            Controller = FeatureDataController.GetController(null, false);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FeatureStateCommandBase"/> class.
        ///     Takes a flag indicating whether services have to be restarted around the change.
        /// </summary>
        protected FeatureStateCommandBase(bool requiresServiceRestart)
        {
            // Created empty here so the trace and Any calls in the start and stop methods never
            // see null, even when no restart is requested.
            this.WindowsServices = new List<string>();
            this.WebApplicationPools = new List<string>();

            this.RequiresServiceRestart = requiresServiceRestart;
        }

        /// <summary>
        ///     Primary execution for the cmdlet
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", this.CmdletName));

                // Discovery happens before stopping so the same lists are used later to start
                // exactly what was stopped.
                if (this.RequiresServiceRestart)
                {
                    // SetWindowsServices has no catch of its own, so a failure there reaches the
                    // outer catch and neither the stop nor ProcessRecordInternal runs.
                    this.InitializeServices();
                    this.StopServices();
                }

                // The inner try lets the finally restart services even when ProcessRecordInternal
                // throws; that exception then reaches the outer catch.
                try
                {
                    this.ProcessRecordInternal();
                }
                finally
                {
                    if (this.RequiresServiceRestart)
                    {
                        this.StartServices();
                    }
                }

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", this.CmdletName));
            }
            catch (Exception ex)
            {
                // Passing false makes the main failure a non-terminating error record rather than
                // a warning.
                this.LogExceptionInternal(ex, false);
            }
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        ///     Main method processing. 
        /// </summary>
        protected abstract void ProcessRecordInternal();

        /// <summary>
        ///     Saves all the configuration changes. 
        /// </summary>
        protected void SaveController()
        {
            // Nothing is saved when the controller is null.
            if (Controller != null)
            {
                Controller.Save();
            }
        }

        #endregion Internal Methods

        #region Private Methods

        private void InitializeServices()
        {
            this.SetWindowsServices();
            this.SetApplicationPools();
        }

        private void StopServices()
        {
            DSCmdletBase.TraceLine(string.Format("{0}::StopServices started", this.CmdletName));
            this.StopWindowsServices();
            this.StopApplicationPools();
            DSCmdletBase.TraceLine(string.Format("{0}::StopServices completed", this.CmdletName));
        }

        private void StartServices()
        {
            DSCmdletBase.TraceLine(string.Format("{0}::StartServices started", this.CmdletName));
            this.StartWindowsServices();
            this.StartApplicationPools();
            DSCmdletBase.TraceLine(string.Format("{0}::StartServices completed", this.CmdletName));
        }

        private void StartWindowsServices()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::StartWindowsServices Started for {1}", this.CmdletName, this.WindowsServices.ToArrayString(",")));

                // Inside the loop, the first service that throws ends the loop, so later services
                // in the list are not started; the catch below only logs a warning.
                if (this.WindowsServices.Any())
                {
                    foreach (string service in this.WindowsServices)
                    {
                        ServiceUtilities.StartService(service, true);
                    }
                }

                DSCmdletBase.TraceLine(string.Format("{0}::StartWindowsServices completed", this.CmdletName));
            }
            catch (Exception ex)
            {
                this.LogExceptionInternal(ex);
            }
        }

        private void StopWindowsServices()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::StopWindowsServices Started for {1}", this.CmdletName, this.WindowsServices.ToArrayString(",")));

                // As with starting, an exception from one service skips the remaining ones and is
                // logged as a warning, letting processing go on.
                if (this.WindowsServices.Any())
                {
                    foreach (string service in this.WindowsServices)
                    {
                        ServiceUtilities.StopService(service, true);
                    }
                }

                DSCmdletBase.TraceLine(string.Format("{0}::StopWindowsServices completed", this.CmdletName));
            }
            catch (Exception ex)
            {
                this.LogExceptionInternal(ex);
            }
        }

        /// <summary>
        ///     This method gets the windows services dependent on the feature state and saves the names.
        /// </summary>
        private void SetWindowsServices()
        {
            var lstFi = FrameworkManagement.FrameworkController.GetWindowsServiceInstances();

            // Clearing matters because ProcessRecord can run more than once on the same instance,
            // once per pipeline input.
            this.WindowsServices.Clear();

            if (lstFi.Any())
            {
                // Distinct keeps each service name once, so a service shared by several instances
                // is stopped and started only once.
                this.WindowsServices.AddRange(lstFi.SelectIgnoringNulls(fi => fi.ReadOnlyData.GetOrDefault("WindowsServiceName")).Distinct());
            }
        }

        /// <summary>
        ///     This method gets the Application pools dependent on the feature state and saves the names.
        /// </summary>
        private void SetApplicationPools()
        {
            try
            {
                this.WebApplicationPools.Clear();
                // Added before the IIS lookup, so this pool stays in the list even if the lookup
                // below throws into the catch.
                this.WebApplicationPools.Add(RfWebAppPoolName);

                var lstFi = FrameworkManagement.FrameworkController.GetWebApplicationInstances();
                var lstWebAppInstances = lstFi.Select(featureInstance => featureInstance as Obrotro.DeliveryServices.Framework.Web.Feature.Web.IWebApplicationInstance).ToList();

                if (lstWebAppInstances.Any())
                {
                    IIISManager iisManager = IisManagerFactory.Create();

                    // The Where is evaluated lazily while the loop adds pools, so the Contains
                    // check also drops repeats among the web apps: two apps on pool "A" add "A"
                    // once, and a pool matching the fixed name is never added twice.
                    var lstWebApps = lstWebAppInstances.Select(webAppInstance => iisManager.FindApplication(webAppInstance.SiteId, webAppInstance.VirtualPath)).Where(webApp => webApp != null && !string.IsNullOrEmpty(webApp.AppPool) && !this.WebApplicationPools.Contains(webApp.AppPool));

                    foreach (var webApp in lstWebApps)
                    {
                        this.WebApplicationPools.Add(webApp.AppPool);
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogExceptionInternal(ex);
            }
        }

        private void LogExceptionInternal(Exception ex, bool isWarning = true)
        {
            // The numeric arguments are passed through to LogException unchanged.
            this.LogException(ex, 10, 2852, isWarning);

            DSCmdletBase.TraceLine(string.Format("{0}::Exception {1}", this.CmdletName, ex));

            // Warnings are the default for the service helper steps; only ProcessRecord passes
            // false to report an error.
            if (isWarning)
            {
                this.WriteWarning(string.Format("{0}::Exception {1}", this.CmdletName, ex));
            }
            else
            {
                this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion Private Methods
    }
}
