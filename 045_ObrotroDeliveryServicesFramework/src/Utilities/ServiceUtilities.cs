using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Properties;
using Microsoft.Win32;
using Trace = System.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>
    /// Low level Windows service utilities.
    /// </summary>
    public static class ServiceUtilities
    {
        /// <summary>
        /// Start Service Key Param name used in manager execution arguments.
        /// </summary>
        public const string StartServiceKey = "StartService";

        /// <summary>
        /// The service start mode for boot.
        /// </summary>
        public const string StartMode_Boot = "Boot";

        /// <summary>
        /// The service start mode for system.
        /// </summary>
        public const string StartMode_System = "System";

        /// <summary>
        /// The service start mode for automatic.
        /// </summary>
        public const string StartMode_Automatic = "Automatic";

        /// <summary>
        /// The service start mode for manual.
        /// </summary>
        public const string StartMode_Manual = "Manual";

        /// <summary>
        /// The service start mode for disabled.
        /// </summary>
        public const string StartMode_Disabled = "Disabled";

        /// <summary>
        /// Delayed autostart mode 
        /// </summary>
        public const string StartMode_AutomaticDelayed = "AutomaticDelayed";

  
        /// <summary>
        /// The start mode index.
        /// </summary>
        private const string StartModeIndex = "startmode";

        /// <summary>
        /// The WMI method return value property name.
        /// </summary>
        private const string ReturnValueIndex = "ReturnValue";

        /// <summary>
        /// The service start mode property name in WMI.
        /// </summary>
        private const string StartModePropertyKey = "StartMode";
        
        /// <summary>
        /// The default timeout for stopping a service.
        /// </summary>
        public static readonly TimeSpan StopTimeoutPeriod = TimeSpan.FromSeconds(120);
        
        /// <summary>
        /// The default timeout for starting a service.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(360);

        #region Valid Service Start Modes

        /// <summary>
        /// Start modes accepted.
        /// </summary>
        private static readonly string[] ValidStartModes = new[]
            {
                StartMode_Boot,
                StartMode_System,
                StartMode_Automatic,
                StartMode_Manual,
                StartMode_Disabled,
                StartMode_AutomaticDelayed
            };

        #endregion

        /// <summary>
        /// Gets the service controller for the specified service on the local machine.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <returns>Service Controller for the indicated service, or null if it does not exist.</returns>
        public static ServiceController GetService(string serviceName)
        {
            if (String.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            // GetServices creates a controller for every installed service. Non-matching ones are
            // disposed here, and the caller owns and must dispose the returned one.
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                // Service names are compared case-insensitively, matching how Windows treats
                // service names.
                if (String.Equals(sc.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return sc;
                }
                sc.Dispose();
            }
            return null;
        }

        public static bool ServiceDisplayNameExists(string serviceDisplayName)
        {
            bool existing = false;
            if (String.IsNullOrEmpty(serviceDisplayName))
            {
                throw new ArgumentNullException("serviceDisplayName");
            }

            // There is no early exit, so every enumerated controller is disposed even after a
            // match.
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                var scDisplayName = sc.DisplayName;
                if (String.Equals(scDisplayName, serviceDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    existing = true;
                }

                sc.Dispose();
            }

            return existing;
        }

        /// <summary>
        /// Determines if the service is installed on the local machine.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <returns>True if the service is installed, false otherwise.</returns>
        public static bool IsServiceInstalled(string serviceName)
        {
            // GetService throws on a null or empty name, so this does too.
            using (var sc = GetService(serviceName))
            {
                return sc != null;
            }
        }

        /// <summary>
        /// Checks to see if a service has been marked for deletion.
        /// </summary>
        /// <param name="serviceName">Service Name</param>
        /// <returns>True if Marked for delete, false otherwise.</returns>
        public static bool IsMarkedForDelete(string serviceName)
        {
            if (String.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            string keyName = string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}", serviceName);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, false))
            {
                if (key != null)
                {
                    // A missing DeleteFlag value reads as 0. Only the exact value 1 counts as
                    // marked for deletion.
                    int deleteFlag = (int)key.GetValue("DeleteFlag", 0);
                    Trace.WriteLine(string.Format("Service {0} DeleteFlag {1}", serviceName, deleteFlag));
                
                    return (deleteFlag == 1);
                }
                else
                {
                    Trace.WriteLine(string.Format("Service {0} not found", serviceName));
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes an existing Windows service by service Name.
        /// </summary>
        /// <param name="serviceName">Name of the service to remove.</param>
        /// <returns>true if successful, false otherwise.</returns>
        public static bool RemoveService(string serviceName)
        {
            //// If the service does not exist, we are finished.
            if (!IsServiceInstalled(serviceName))
            {
                //// Service already removed
                return true;
            }
            
            //// It seems necessary to stop the service, otherwise removal may fail when the service is running
            StopService(serviceName);
            
            Trace.WriteLine(string.Format("RemoveService::Attempting to remove service: {0}", serviceName));

            // The service is removed even if the stop above returned false because it was already
            // stopped.
            return Native.RemoveService(serviceName);
        }

        /// <summary>
        /// Sets or removes the deletion mark of a service.
        /// </summary>
        /// <param name="serviceName">Service Name</param>
        /// <param name="markedForDelete">Marked for delete</param>
        public static void SetMarkedForDeleteFlag(string serviceName, bool markedForDelete)
        {
            if (String.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            string keyName = string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}", serviceName);

            if (!markedForDelete)
            {
                Trace.WriteLine(string.Format("Service {0} Removing DeleteFlag", serviceName));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, true))
                {
                    if (key != null)
                    {
                        // Passing false means no exception is thrown when the value is already
                        // absent.
                        key.DeleteValue("DeleteFlag", false);
                    }
                }
            }
            else
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, true))
                {
                    if (key != null)
                    {
                        var deleteFlag = 1;

                        Trace.WriteLine(string.Format("Service {0} Set DeleteFlag {1}", serviceName, deleteFlag));

                        // setting the DeleteFlag to 1
                        key.SetValue("DeleteFlag", deleteFlag, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("Service {0} not found", serviceName));
                    }
                }
            }
        }

        /// <summary>
        /// Starts a service on the local machine.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="includeDependents"> optional flag indicating whether to include dependent services (default is excluding dependants).</param>
        public static void StartService(string serviceName, bool includeDependents = false)
        {
            StartService(serviceName, StartTimeoutPeriod, includeDependents);
        }

        /// <summary>
        /// Starts a service on the local machine.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="startTimeout">Timeout for the start action</param>
        /// <param name="includeDependents"> optional flag indicating whether to include dependent services (default is excluding dependants).</param>
        public static void StartService(string serviceName, TimeSpan startTimeout, bool includeDependents = false)
        {
            StartNamedService(serviceName, startTimeout);
            if (includeDependents)
            {
                using (var sc = GetService(serviceName))
                {
                    if (sc != null)
                    {
                        switch (sc.Status)
                        {
                            // Dependents are started only once the main service has actually
                            // reached Running. If it is disabled or missing, they are left alone.
                            case ServiceControllerStatus.Running:
                                Trace.WriteLine(string.Format("[ServiceUtilities::StartService] Dependent services to start:\r\n\t{0}",
                                                String.Join("\r\n\t", sc.DependentServices.Select(d => d.ServiceName).ToArray())));
                                foreach (var dependantService in sc.DependentServices)
                                {
                                    Trace.WriteLine(string.Format("[ServiceUtilities::StartService] Starting dependent service {0}.", dependantService.ServiceName));
                                    StartNamedService(dependantService.ServiceName, startTimeout);
                                }
                                break;
                            default:
                                Trace.WriteLine(string.Format("[ServiceUtilities::StartService] Service {0} not running, do not start dependents", serviceName));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start the named Windows service and return immediately, don't wait for service to start.
        /// </summary>
        /// <param name="serviceName"></param>
        public static void StartServiceDontWait(string serviceName)
        {
            Trace.WriteLine(string.Format("ServiceUtilities::StartServiceDontWait: {0}", serviceName));
            try
            {
                using (var sc = GetService(serviceName))
                {

                    if (sc == null)
                    {
                        Trace.WriteLine(string.Format("ServiceUtilities::StartServiceDontWait: {0} not found so not started", serviceName));
                    }
                    else if (sc.Status == ServiceControllerStatus.Running)
                    {
                        Trace.WriteLine(string.Format("ServiceUtilities::StartServiceDontWait: {0} already running", serviceName));
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("ServiceUtilities::StartServiceDontWait: {0} start...", serviceName));
                        // Start is only requested, not awaited. The service may still be starting,
                        // or may fail later, after this returns.
                        sc.Start();
                        Trace.WriteLine(string.Format("ServiceUtilities::StartServiceDontWait: {0} started", serviceName));
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("ServiceUtilities::StartServiceDontWait: The service {0} start failed due to exception: {1}", serviceName, e));
                throw;
            }
        }

        /// <summary>
        /// Starts the feature instance's service.
        /// </summary>
        /// <param name="featureInstance">The feature instance.</param>
        /// <param name="startDependantServices"> indicating whether to start dependant services (default is NOT starting dependants).</param>
        public static void StartService(this IFeatureInstance featureInstance, bool startDependantServices)
        {
            var windowsServiceName = featureInstance.WindowsServiceName();
            if (string.IsNullOrEmpty(windowsServiceName))
            {
                Trace.WriteLine(string.Format("Feature Instance: {0} is not a Windows Service and cannot be started", featureInstance.Id));
                return;
            }
            StartService(windowsServiceName, StartTimeoutPeriod, startDependantServices);
        }

        /// <summary>
        /// Start the named Windows service unless it is disabled or already running.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <param name="startTimeout">Timeout for the start action.</param>
        private static void StartNamedService(string serviceName, TimeSpan startTimeout)
        {
            Trace.WriteLine(string.Format("[ServiceUtilities::StartService] {0}", serviceName));

            try
            {
                using (var sc = GetService(serviceName))
                {
                    if (sc != null)
                    {
                        Trace.WriteLine(string.Format("Service found for name: {0}", serviceName));
                        
                        // Disabled services are skipped silently, because the service control
                        // manager would refuse to start them.
                        if (!GetServiceStartMode(serviceName).Equals(StartMode_Disabled, StringComparison.OrdinalIgnoreCase))
                        {
                            if (sc.Status != ServiceControllerStatus.Running)
                            {
                                // A service in any non-Running state, including StartPending, is
                                // asked to start with the given timeout.
                                sc.StartService(startTimeout);
                            }
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("Service: {0} is configured to be disabled. No further action possible.", serviceName));
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("No Service found for name: {0}. No further action possible.", serviceName));
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("The service {0} start failed due to exception: {1}", serviceName, e));
                throw;
            }

            Trace.WriteLine(string.Format("ServiceUtilities::StartService: {0} ends", serviceName));
        }

        /// <summary>
        /// Validates parameterised internal start mode string.
        /// </summary>
        /// <param name="startMode">The start mode.</param>
        /// <returns>Function for validating service start mode.</returns>
        private static Func<string, bool> ValidStartMode(string startMode)
        {
            return
                mode =>
                    mode.Equals(startMode, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Sets the service start mode.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="startMode">The start mode.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">If startMode parameter is invalid.</exception>
        public static void SetServiceStartMode(string serviceName, string startMode)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }
            if (string.IsNullOrEmpty(startMode))
            {
                throw new ArgumentNullException("startMode");
            }

            // FirstOrDefault returns the canonical spelling from ValidStartModes. For example,
            // "automatic" becomes "Automatic" before being sent to WMI, and an unknown mode yields
            // null.
            var validStartMode = ValidStartModes.FirstOrDefault(ValidStartMode(startMode));

            if (string.IsNullOrEmpty(validStartMode))
            {
                throw new ArgumentOutOfRangeException("startMode", startMode, Resources.ServiceValidStartModes);
            }

            bool delayedStart = false;
            // WMI ChangeStartMode has no delayed mode. AutomaticDelayed is therefore sent as
            // Automatic, and the DelayedAutostart registry value is added afterwards.
            if (validStartMode.Equals(StartMode_AutomaticDelayed, StringComparison.InvariantCultureIgnoreCase))
            {
                delayedStart = true;
                validStartMode = StartMode_Automatic;
            }

            var managementPath =
                new ManagementPath
                {
                    Server = Environment.MachineName,
                    NamespacePath = @"root\CIMV2",
                    RelativePath = string.Format("Win32_Service.Name='{0}'", serviceName)
                };

            using (var theService = new ManagementObject(managementPath))
            {
                // Get the method parameters
                var newParams = theService.GetMethodParameters("ChangeStartMode");
                newParams[StartModeIndex] = validStartMode;

                // invoke the method
                var results = theService.InvokeMethod("ChangeStartMode", newParams, null);
                if (results != null)
                {
                   
                    // ChangeStartMode reports 0 for success. Any other value is a service-control
                    // error code and is put into the exception message.
                    var result = (uint)results.Properties[ReturnValueIndex].Value;
                    if (result != 0)
                    {
                        throw new Exception(string.Format(Resources.ServiceChangeStartModeFailedFormat, result, serviceName));
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("Windows Service: {0} start mode set to: {1}", serviceName, validStartMode));
                    }
                }
                else
                {
                    // -1 marks the case where WMI returned no result object at all, as distinct
                    // from any code it could return.
                    throw new Exception(string.Format(Resources.ServiceChangeStartModeFailedFormat, -1, serviceName));
                }
            }


            // The delayed flag is written only after WMI accepted the Automatic mode, because any
            // failure above has already thrown.
            if (delayedStart)
            {
               var subKeyName = string.Format("SYSTEM\\CurrentControlSet\\Services\\{0}", serviceName);
              
               using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKeyName, true))
               {
                   if (key != null)
                   {
                       Trace.WriteLine(string.Format("Setting service: {0} to delayed start", serviceName));
                       // DelayedAutostart = 1 (DWORD) turns an Automatic service into a delayed
                       // automatic one. If the key is missing, the service stays plain Automatic
                       // and only a trace records it.
                       key.SetValue("DelayedAutostart", 1, Microsoft.Win32.RegistryValueKind.DWord);
                   }
                   else
                   {
                       Trace.WriteLine(string.Format("Failed to set service: {0} to delayed start. Registry key was not found: {1}", serviceName, subKeyName));
                   }
               }
            }
        }

        /// <summary>
        /// Gets the specified service start mode.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>Service start mode.</returns>
        public static string GetServiceStartMode(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            var managementPath =
                new ManagementPath
                {
                    Server = Environment.MachineName,
                    NamespacePath = @"root\CIMV2",
                    RelativePath = string.Format("Win32_Service.Name='{0}'", serviceName)
                };

            using (var theService = new ManagementObject(managementPath))
            {
                // The value is WMI's spelling, such as "Auto", "Manual" or "Disabled", not
                // necessarily one of the StartMode_ constants.
                var startMode = (string)theService[StartModePropertyKey];
                Trace.WriteLine(string.Format("Windows Service: {0} start mode : {1}", serviceName, startMode));
                return startMode;
            }
        }



        /// <summary>
        /// Stops the specified named service and, optionally, its dependent services.
        /// </summary>
        /// <param name="serviceName">Name of the service to stop</param>
        /// <param name="includeDependents">optional value indicating whether to include dependent services (default is excluding dependants).</param>
        public static void StopService(string serviceName, bool includeDependents = false)
        {
            StopService(serviceName, StopTimeoutPeriod, includeDependents);
        }

        /// <summary>
        /// Stops the Windows service attached to the feature instance.
        /// </summary>
        public static void StopService(this IFeatureInstance featureInstance)
        {
            var windowsServiceName = featureInstance.WindowsServiceName();
            if (string.IsNullOrEmpty(windowsServiceName))
            {
                Trace.WriteLine(string.Format("Feature Instance: {0} is not a Windows Service and cannot be stopped", featureInstance.Id));
                return;
            }
            StopService(windowsServiceName);
        }

        /// <summary>
        /// Stops the specified named service and, optionally, its dependent services.
        /// </summary>
        /// <param name="serviceName">Name of the service to stop</param>
        /// <param name="timeoutPeriod">Timeout to wait for service to stop</param>
        /// <param name="includeDependents">optional flag indicating whether to include dependent services (default is excluding dependants).</param>
        /// <returns>Returns True if service was stopped and False if the service is not running when requesting a stop</returns>
        public static bool StopService(string serviceName, TimeSpan timeoutPeriod, bool includeDependents = false)
        {
            //// dependent services need to be stopped first
            if (includeDependents)
            {
                using (ServiceController sc = GetService(serviceName))
                {
                    if (sc != null)
                    {
                        foreach (var dependantService in sc.DependentServices)
                        {
                            Trace.WriteLine(string.Format("Stopping dependent service {0}.", dependantService.ServiceName));
                            StopNamedService(dependantService.ServiceName, timeoutPeriod);
                        }
                    }
                }
            }

            return StopNamedService(serviceName, timeoutPeriod);
        }

        /// <summary>
        /// Stops a named service and waits for it to complete
        /// </summary>
        /// <param name="serviceName">Name of the service to stop</param>
        /// <param name="timeoutPeriod">Timeout to wait for service to stop</param>
        /// <returns>Returns True if service was stopped and False if the service is not running when requesting a stop</returns>
        private static bool StopNamedService(string serviceName, TimeSpan timeoutPeriod)
        {
            Trace.WriteLine(string.Format("[ServiceUtilities::StopService] {0}", serviceName));

            try
            {
                using (ServiceController sc = GetService(serviceName))
                {
                    if (sc == null)
                    {
                        Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} not found", serviceName));
                        return false;
                    }

                    // Returning false for an already stopped service lets callers know there is
                    // nothing to restart.
                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0}, the service is already in in the stopped state", serviceName));
                        return false;
                    }

                    var startMode = GetServiceStartMode(sc.ServiceName);
                    // The single '&' does not short-circuit, so both the WMI start-mode query and
                    // the registry lookup always run. This branch is taken only for a service that
                    // is both Disabled and has DeleteFlag set.
                    if (startMode.Equals(StartMode_Disabled, StringComparison.OrdinalIgnoreCase) & IsMarkedForDelete(sc.ServiceName))
                    {
                        //// reset deletion flag
                        SetMarkedForDeleteFlag(sc.ServiceName, false);

                        Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} attempting stop", serviceName));

                        //// try stopping the disabled service
                        try
                        {
                            // A stop that times out falls through to killing the service's
                            // process, so this branch continues either way.
                            sc.ShutDownService(timeoutPeriod);
                        }
                        catch (ServiceOperationTimeOutException)
                        {
                            Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} failed to respond to stop request, terminating process.", serviceName));
                            TerminateService(serviceName);
                        }

                        //// Note: as per MS documentation, there may be situations with disabled delete-marked services that the service cannot be deleted even
                        //// after being stopped [http://support.microsoft.com/kb/872031]

                        //// wait until the service has been deleted
                        Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} waiting for stop and delete", serviceName));
                        // Poll every 500 ms until the service no longer exists. There is no upper
                        // bound on the wait, so this loop returns only once the service has
                        // actually been deleted.
                        for (ServiceController rsc = GetService(serviceName); rsc != null; rsc = GetService(serviceName))
                        {
                            Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} still exists", serviceName));
                            rsc.Dispose();
                            Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} waiting", serviceName));
                            System.Threading.Thread.Sleep(500);
                        }

                        // Returns false even though the service was stopped. Callers such as
                        // ServiceTemporaryStopper treat false as "nothing to restart", which fits
                        // here because the service is gone.
                        return false;
                    }
                    else
                    {
                        //// just attempt to stop the service
                        try
                        {
                            sc.ShutDownService(timeoutPeriod);
                        }
                        catch (ServiceOperationTimeOutException)
                        {
                            Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} failed to respond to stop request, terminating process.", serviceName));
                            TerminateService(serviceName);
                        }

                        // Status is cached by ServiceController, so it is refreshed before
                        // checking whether the stop worked.
                        sc.Refresh();
                        Trace.WriteLine(string.Format("[ServiceUtilities::StopService] Service: {0} now in state: {1}", serviceName, sc.Status));

                        //// did this work?
                        if (sc.Status != ServiceControllerStatus.Stopped)
                        {
                            throw new Exception(string.Format(Resources.WindowsServiceNotStoppedFormat, serviceName));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[ServiceUtilities::StopService] The service: {0} failed to stop due to exception: {1}", serviceName, e));
                throw;
            }

            Trace.WriteLine(string.Format("[ServiceUtilities::StopService] {0} ends", serviceName));

            return true;
        }

        /// <summary>
        /// Restart windows services one by one.
        /// </summary>
        /// <param name="serviceNames">Names of services to restart.</param>
        /// <param name="tracer">Method to trace progress.</param>
        /// <param name="failedServiceAction">Method to call when a service failed to restart.</param>
        public static void RestartServices(List<string> serviceNames, Action<string> tracer, Action<string, Exception> failedServiceAction)
        {
            tracer(string.Format("RestartServices: {0}", serviceNames.ToArrayString(",")));
            
            //// keep track of already restarted services so we don't restart them twice
            List<string> servicesRestarted = new List<string>();

            //// restart the services one by one
            foreach (string serviceName in serviceNames)
            {
                // Each name is restarted at most once, including names already started as a
                // dependent of an earlier entry in the list.
                if (servicesRestarted.Contains(serviceName))
                {
                    tracer(string.Format("RestartServices: Skipping service '{0}', already restarted.", serviceName));
                    continue;
                }

                try 
                {
                    //// find the dependent services
                    tracer(string.Format("RestartServices: Getting the dependent services of '{0}'.", serviceName));
                    // Dependents are captured before stopping, since stopping may change their
                    // state.
                    var dependencies = ServiceDependencies(serviceName);
                    var requiredServices = DependsOnServices(serviceName);
                    tracer(string.Format("RestartServices: Dependent services for '{0}' found: {1}", serviceName, dependencies.Keys.ToArrayString(",")));

                    if (dependencies.Any())
                    {
                        tracer(string.Format("RestartServices: Stopping '{0}' service.", serviceName));
                        StopService(serviceName);
                        tracer(string.Format("RestartServices: Stopped '{0}' service completed.", serviceName));

                        tracer(string.Format("RestartServices: Starting '{0}' service.", serviceName));
                        StartService(serviceName);
                        servicesRestarted.Add(serviceName);
                        tracer(string.Format("RestartServices: Starting '{0}' service completed.", serviceName));

                        foreach (var d in dependencies)
                        {
                            tracer(string.Format("RestartServices: Restarting '{0}' service dependent on '{1}'.", d.Key, serviceName));
                            // Every controllable dependent is started, whether or not it was
                            // running before; the recorded running flag is not consulted.
                            StartService(d.Key);
                            servicesRestarted.Add(d.Key);
                            tracer(string.Format("RestartServices: Restart '{0}' dependent service completed.", serviceName));
                        }
                    }
                    else if (!requiredServices.Any() || !requiredServices.Keys.Any(serviceNames.Contains))
                    {
                        tracer(string.Format("RestartServices: Restarting '{0}' service.", serviceName));
                        RestartService(serviceName);
                        servicesRestarted.Add(serviceName);
                        tracer(string.Format("RestartServices: Restart '{0}' service completed.", serviceName));
                    }
                }
                catch (Exception e)
                {
                    tracer(string.Format("RestartServices: Failed to stop service '{0}': {1}", serviceName, e));
                    // A failure for one service is reported to the caller, and the loop goes on
                    // with the next name.
                    failedServiceAction(serviceName, e);
                }

            }
        }

        /// <summary>
        /// By default, dependents found before the stop are started again after the service
        /// restarts.
        /// </summary>
        public static void RestartService(string serviceName, bool restartDependents = true)
        {
            if (!restartDependents)
            {
                // Without dependents, this is a plain stop then start, each with its default
                // timeout.
                StopService(serviceName);
                StartService(serviceName);
                return;
            }

            //// find the dependent services
            var dependencies = ServiceDependencies(serviceName);

            //// stop the service
            StopService(serviceName);

            //// start the service again
            StartService(serviceName);

            //// and any services with dependencies
            if (dependencies.Count == 0)
            {
                return;
            }

            foreach (var d in dependencies)
            {
                StartService(d.Key);
            }
        }

        /// <summary>
        /// This method returns the service names on which the passed service name depends
        /// </summary>
        /// <param name="serviceName">serviceName</param>
        /// <returns>list of service dependency</returns>
        public static Dictionary<string, bool> DependsOnServices(string serviceName)
        {
            Trace.WriteLine(string.Format("ServiceUtilities::DependsOnServices {0}", serviceName));
            var ret = new Dictionary<string, bool>();

            try
            {
                using (ServiceController sc = GetService(serviceName))
                {
                    if (sc != null)
                    {
                        Trace.WriteLine(string.Format("Getting dependencies for service: {0}", serviceName));
                        foreach (var dependantService in sc.ServicesDependedOn)
                        {
                            using (ServiceController dsc = GetService(dependantService.ServiceName))
                            {
                                if (dsc != null)
                                {
                                    // The value records whether the required service was Running
                                    // at the time of the call. Required services that cannot be
                                    // opened are left out.
                                    ret.Add(dependantService.ServiceName, dsc.Status == ServiceControllerStatus.Running);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("The service dependencies could not be acquired for: {0}, {1}", serviceName, e));
                throw;
            }

            return ret;
        }

        /// <summary>
        /// This method returns the controllable service names that depend on the passed service name
        /// </summary>
        /// <param name="serviceName">serviceName</param>
        /// <returns>dependent service names and whether each was running</returns>
        public static Dictionary<string, bool> ServiceDependencies(string serviceName)
        {
            Trace.WriteLine(string.Format("ServiceUtilities::ServiceDependencies {0}", serviceName));
            var ret = new Dictionary<string, bool>();

            try
            {
                using (ServiceController sc = GetService(serviceName))
                {
                    if (sc != null)
                    {
                        Trace.WriteLine(string.Format("Getting dependencies for service: {0}", serviceName));

                        //// Get downstream dependencies
                        foreach (var dependantService in sc.DependentServices)
                        {
                            using (ServiceController dsc = GetService(dependantService.ServiceName))
                            {
                                // Disabled or delete-marked dependents are left out, so restart
                                // logic never tries to start them.
                                if (dsc != null && CanControlService(dsc.ServiceName))
                                {
                                    //// fill the dictionary with the dependency name and if the service was running when we got to this call.
                                    ret.Add(dependantService.ServiceName, dsc.Status == ServiceControllerStatus.Running);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("The service dependencies could not be acquired for: {0}, {1}", serviceName, e));
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Terminates a running windows service by finding it's process and killing it.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        private static void TerminateService(string serviceName)
        {
            // All failures are swallowed, so a failed kill surfaces only as the status check made
            // by the caller.
            try
            {
                //// the problem with services is find out what the process id is... use WMI we know how to do that.
                var processId = GetProcessIDByServiceName(serviceName);

                //// get the process
                var p = System.Diagnostics.Process.GetProcessById((Int32)processId);
                // Killing the process also ends any other services hosted in the same process.
                p.Kill();
            }
            catch
            { }
        }

        /// <summary>
        /// Get the windows service process id by the service name.  WMI will help us.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>the service process identifier</returns>
        private static uint GetProcessIDByServiceName(string serviceName)
        {
            var processId = (uint)0;

            //// prepare quering services with WMI
            var escapedServiceName = (serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            var serviceQuery = "SELECT PROCESSID FROM WIN32_SERVICE WHERE NAME = '" + escapedServiceName + "'";

            //// get the queries service
            var managementObjectSearcher = new ManagementObjectSearcher(serviceQuery);

            //// get the process id
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                // If several rows match, the last one wins. If none match, 0 is returned.
                processId = (uint)managementObject["PROCESSID"];
            }

            return processId;
        }

  
        /// <summary>
        /// A service is controllable only if it is neither Disabled nor marked for deletion. Both
        /// checks query the system each time.
        /// </summary>
        private static bool CanControlService(string serviceName)
        {
            var startMode = GetServiceStartMode(serviceName);
            bool disabled = startMode.Equals(StartMode_Disabled, StringComparison.OrdinalIgnoreCase);
            var markedForDelete = IsMarkedForDelete(serviceName);
            return !disabled && !markedForDelete;
        }

        #region Temporary Service Stopper
        /// <summary>
        /// A manager for temporarily stopping a service (and restarting it afterwards, under certain conditions).
        /// The manager restores service state on Dispose().
        /// Service is stopped and restored to Automatic (start) state.
        /// Usage: 
        ///  using (new ServiceTemporaryStopper(...)) {
        ///    // start or stop the service here
        ///  }
        ///  // service is restored here
        /// </summary>
        public sealed class ServiceTemporaryStopper : IDisposable
        {
            #region Data and Construction

            /// <summary>
            /// All known blocking services and their disable flag, useful for the callers default parameter argument
            /// </summary>
            public static StopServiceSettings[] BlockingServicesAndFlags = new StopServiceSettings[]
                {
                    new StopServiceSettings("ObrotroStorefront", disable: false),
                    new StopServiceSettings("ObrotroPrivilegedService", disable: false),
                    new StopServiceSettings("ComTradeMPSFAgent", disable: true),
                    new StopServiceSettings("ObrotroTelemetryService", disable: false),
                };

            /// <summary>
            /// All known blocking services processes in case the target cannot get stopped 
            /// </summary>
            public static string[] BlockingServiceProcessNames = new string[]
                {
                    "Obrotro.Storefront",
                    "Obrotro.Storefront.PrivilegedService",
                    "ComTrade.MP.StoreFront.Service",
                    "TelemetryService",
                };

            /// <summary>
            /// The services to stop and possibly restart for the XD version, excluding certain services to avoid restart problems:
            ///    ObrotroStorefront - the Manage Scaling Optimization requires ObrotroStorefront to be running
            /// </summary>
            public static StopServiceSettings[] BlockingServicesSafeForXd = new StopServiceSettings[]
                {
                    new StopServiceSettings("ObrotroPrivilegedService", disable: false),
                    new StopServiceSettings("ComTradeMPSFAgent", disable: true),
                };

            /// <summary>
            /// Service name to stop/restart and a flag indicating if we want to keep the service disabled if it was.
            /// </summary>
            public sealed class StopServiceSettings
            {
                /// <summary>
                /// Disable set to true means the service is also kept Disabled until restore, if it
                /// was starting automatically.
                /// </summary>
                public StopServiceSettings(string serviceName, bool disable)
                {
                    this.ServiceName = serviceName;
                    this.Disable = disable;
                }

                public string ServiceName { get; private set; }

                /// <summary>
                /// indicate whether to keep the service disabled for a while during the upgrade: if we let the service restart during upgrade,
                /// then we may end up with a mixed SF solution (some files/services/components either upgraded or not).
                /// Keep services disabled if there's failover/community/dr site available, otherwise stop and restart it.
                /// </summary>
                public bool Disable { get; private set; }
            }

            /// <summary>
            /// The temporary stopper states for the services.
            /// </summary>
            private readonly List<ServiceRestoreState> servicesToRestore;

            private readonly System.Action<string> callerInfoTracer;

            private readonly System.Action<string> callerErrorTracer;

            #endregion

            #region ServiceTemporaryStopper

            /// <summary>
            /// Applies the same disable choice to every named service.
            /// </summary>
            public ServiceTemporaryStopper(IEnumerable<string> services, bool disableServices = false, Action<string> callerErrorTracer = null, Action<string> callerInfoTracer = null): this(services.Select(svc => new StopServiceSettings(svc, disableServices)), callerErrorTracer, callerInfoTracer)
            {
            }

            public ServiceTemporaryStopper(IEnumerable<StopServiceSettings> services, Action<string> callerErrorTracer = null, Action<string> callerInfoTracer = null)
            {
                // ToList forces every service to be stopped and disabled now, in the given order.
                // Dispose walks this same list backwards.
                this.servicesToRestore = services.Select(StopServiceForLaterRestoration).ToList();
                this.callerInfoTracer = callerInfoTracer;
                this.callerErrorTracer = callerErrorTracer;
            }

            /// <summary>
            /// Used by Deserialize. It adopts saved restore states without stopping or disabling
            /// anything.
            /// </summary>
            private ServiceTemporaryStopper(List<ServiceRestoreState> restoreState, Action<string> callerErrorTracer = null, Action<string> callerInfoTracer = null)
            {
                this.servicesToRestore = restoreState;
                this.callerInfoTracer = callerInfoTracer;
                this.callerErrorTracer = callerErrorTracer;
            }

            // restore the current services - in exactly reverse order of stopping
            public void Dispose()
            {
                // Restore in reverse order of stopping, so a service stopped later, such as one
                // relying on an earlier one, is restored first.
                foreach (var restoreState in servicesToRestore.Reverse<ServiceRestoreState>())
                {
                    this.RestoreService(restoreState);
                }
            }

            public override string ToString()
            {
                using (var writer = new StringWriter())
                {
                    writer.WriteLine("ServiceTemporaryStopper:");

                    foreach (var service in this.servicesToRestore)
                    {
                        writer.WriteLine("  {0}", service);
                    }

                    return writer.ToString();
                }
            }

            /// <summary>
            /// Serialize this ServiceTemporaryStopper to an XML string - to archive state for later restoration in a different context with Deserialize().
            /// </summary>
            /// <returns>XML string of serialized ServiceTemporaryStopper.</returns>
            public string Serialize()
            {
                // Only the restore list is serialized. The tracer callbacks are not part of the
                // archive and must be supplied again to Deserialize.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ServiceRestoreState>));

                using (StringWriter textWriter = new StringWriter())
                {
                    xmlSerializer.Serialize(textWriter, this.servicesToRestore);
                    return textWriter.ToString();
                }
            }

            /// <summary>
            /// Recreate a ServiceTemporaryStopper from an archive string (created with Serialize()).
            /// </summary>
            /// <param name="serialized">XML string of serialized ServiceTemporaryStopper, archived with Serialize().</param>
            /// <param name="callerErrorTracer">A Trace callback for this utility to trace errors. Null to disable.</param>
            /// <param name="callerInfoTracer">A trace callback for this utility to trace information messages. Null to disable.</param>
            /// <returns>The restored ServiceTemporaryStopper.</returns>
            public static ServiceTemporaryStopper Deserialize(string serialized, Action<string> callerErrorTracer = null, Action<string> callerInfoTracer = null)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ServiceRestoreState>));

                using (StringReader stringReader = new StringReader(serialized)) 
                using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    var restoreState = (List<ServiceRestoreState>)xmlSerializer.Deserialize(xmlReader);
                    // The returned stopper restores the saved services when disposed, even in a
                    // different process from the one that stopped them.
                    return new ServiceTemporaryStopper(restoreState, callerErrorTracer, callerInfoTracer);   
                }
            }

            #endregion

            #region Helpers
            /// <summary>
            /// Builds the restore record for one service. Restart and Reenable become true only for
            /// changes this call actually made, so Dispose undoes exactly those.
            /// </summary>
            private ServiceRestoreState StopServiceForLaterRestoration(StopServiceSettings settings)
            {
                string serviceName = settings.ServiceName;

                //// initialize the restore state (used at restore time on Dispose() )
                var restoreState = new ServiceRestoreState
                {
                    ServiceName = serviceName,
                    Restart = false,
                    Reenable = false, 
                };

                // A negative wait is passed as the stop timeout. Restart becomes whatever
                // StopService returns: true only if the service was running and then reached
                // Stopped. It is false if the service was already stopped or was deleted while
                // stopping.
                TimeSpan stopServiceWait = TimeSpan.FromMinutes(-1);
                bool stopService = false;
                bool disableService = false;

                //// find initial state of service
                try
                {
                    using (ServiceController serviceController = ServiceUtilities.GetService(serviceName))
                    {
                        // A missing service yields a record with nothing to restore.
                        if (serviceController == null)
                        {
                            this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Stopping service {0} - service not installed", serviceName));
                            return restoreState;
                        }

                        var serviceStatus = serviceController.Status;
                        // An already stopped service keeps Restart false, so Dispose will not
                        // start it.
                        if (serviceStatus == ServiceControllerStatus.Stopped)
                        {
                            this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Stop Service: {0}, the service is already in in the stopped state", serviceName));
                        }
                        else
                        {
                            //// if service isn't stopped, we want to stop it and restart it when we are done
                            stopService = true;
                        }

                        // Disabling is considered only when requested in the settings. The start
                        // mode is checked here, before anything is stopped.
                        if (settings.Disable)
                        {
                            var startMode = ServiceUtilities.GetServiceStartMode(serviceName);
                            // A delete-marked service is never disabled, so Reenable stays false
                            // and its start mode is not touched on restore.
                            if (ServiceUtilities.IsMarkedForDelete(serviceName))
                            {
                                this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Service {0} is marked for delete so will not be restored", serviceName));
                            }
                            else if ("Auto".Equals(startMode, StringComparison.InvariantCultureIgnoreCase))
                            {
                                disableService = true;
                                this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Service {0} start mode {1} needs to be disabled", serviceName, startMode));
                            }
                            else
                            {
                                this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Disabling service {0} - current start mode {1} does not need to be changed", serviceName, startMode));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    this.TraceError(string.Format("[ServiceTemporaryStopper] Exception finding initial state of service {0}.\r\n{1}", serviceName, e));
                    throw;
                }

                //// change current state
                try
                {
                    if (stopService)
                    {
                        this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Stopping service {0}", serviceName));
                        restoreState.Restart = ServiceUtilities.StopService(serviceName, stopServiceWait);
                    }

                    // The service is disabled after stopping, so Reenable is set only once the
                    // change has succeeded.
                    if (disableService)
                    {
                        this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Disabling service {0}", serviceName));
                        ServiceUtilities.SetServiceStartMode(serviceName, ServiceUtilities.StartMode_Disabled);
                        restoreState.Reenable = true;
                    }

                    return restoreState;
                }
                catch (Exception e)
                {
                    this.TraceError(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Error stopping/disabling service {0}.\r\n{1}", serviceName, e));

                    //// remove possibly pending restore of service
                    this.RestoreService(restoreState);

                    throw;
                }
            }

            private void RestoreService(ServiceRestoreState restoreState)
            {
                string serviceName = restoreState.ServiceName;

                this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Restoring service {0} ...", serviceName));

                //// re-enable service if it was disabled
                if (restoreState.Reenable)
                {
                    this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Re-enabling service {0}...", serviceName));
                    try
                    {
                        var startMode = ServiceUtilities.GetServiceStartMode(serviceName);
                        // Only a service that is still Disabled is switched back. A start mode
                        // changed by someone else in the meantime is left alone.
                        if (ServiceUtilities.StartMode_Disabled.Equals(startMode, StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Restoring service {0} start mode from Disabled to Auto...", serviceName));
                            // Re-enabling always sets Automatic, whatever the original automatic
                            // variant was.
                            ServiceUtilities.SetServiceStartMode(serviceName, ServiceUtilities.StartMode_Automatic);
                            this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Restored service {0} start mode", serviceName));
                        }
                        else
                        {
                            this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] No need to re-enable service {0}, current start mode: {1}", serviceName, startMode));
                        }
                    }
                    catch (Exception e)
                    {
                        //// trace errors, but don't worry: tell the caller that the restart may either have to 
                        //// (re)enable/ (re)start the service manually
                        this.TraceError(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Error restoring service {0} start mode (ignoring error).\r\n{1}", serviceName, e));
                    }
                }

                //// restart service if it was stopped
                if (restoreState.Restart)
                {
                    this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Restarting service {0}...", serviceName));

                    try
                    {
                        // The restart does not wait for the service to reach Running, so Dispose
                        // returns quickly. A failure to start is only traced.
                        ServiceUtilities.StartServiceDontWait(serviceName);
                    }
                    catch (Exception e)
                    {
                        //// tell the caller that the service status may be wrong
                        this.TraceError(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Error restarting service {0} (ignoring error).\r\n{1}", serviceName, e));
                    }
                }

                this.TraceInfo(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Restoring service {0} complete", serviceName));
            }

            private void TraceInfo(string message)
            {
                Trace.WriteLine(message);

                if (this.callerInfoTracer != null)
                {
                    // Exceptions from the caller's tracer are traced and swallowed, so tracing can
                    // never interrupt a stop or restore.
                    try
                    {
                        this.callerInfoTracer(message);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Caller info trace failed: {0}", ex));
                    }
                }
            }

            private void TraceError(string message)
            {
                Trace.WriteLine(message);

                if (this.callerErrorTracer != null)
                {
                    try
                    {
                        this.callerErrorTracer(message);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("[ServiceUtilities::ServiceTemporaryStopper] Caller error trace failed: {0}", ex));
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
