/*
 * Runs feature counts and uninstall steps inside a new, short-lived AppDomain. Each public method
 * creates a MethodProxy, which builds the domain and a MarshalledProxy inside it. The call crosses
 * into that domain and runs the matching static Internal method there. The Internal method catches
 * every exception and returns a text description through an out parameter, with a sentinel result.
 * The public method turns non-null text back into an Exception, and disposing the MethodProxy
 * unloads the domain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using static Obrotro.DeliveryServices.Framework.Utilities.ServiceUtilities;
using Obrotro.DeliveryServices.Framework.Properties;
using System.IO;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Uninstall
{
    public static class UninstallHelper
    {
        #region Public methods


        // The public methods exposed here are all designed to spin up _new_ AppDomains
        // with an alternate working folder. This allows the underlying DLL to treat the
        // private bin in Program Files as being the install location, which is required
        // for the uninstall sequence.
        //
        // Nothing that uses this class should try to rely on static state in this assembly.
        // It will not be preserved from call to call.

        public static int CountFeatureInstances()
        {
            // The domain name is only a label passed to AppDomain.CreateDomain; every call gets a
            // fresh domain that is unloaded when the using block ends.
            using (var c = new MethodProxy("CountFeatureInstances"))
            {
                string error;
                int rVal = c.Proxy.CountFeatureInstances(out error);
                // A null error means success; the sentinel return of -1 is never seen by callers
                // because any error text is thrown first.
                if (null != error)
                {
                    throw new Exception(error);
                }

                return rVal;
            }
        }

        public static int CountFeatureInstancesOfClass(Guid classId)
        {
            using (var c = new MethodProxy("CountFeatureInstancesOfClass"))
            {
                string error;
                int rval = c.Proxy.CountFeatureInstancesOfClass(classId, out error);
                if (null != error)
                {
                    throw new Exception(error);
                }

                return rval;
                
            }
        }

        public static int WebFeatureInstancesCount()
        {
            using (var c = new MethodProxy("WindowsServicesInstances"))
            {
                string error;
                // The Internal counterpart returns 0 on failure, but the error text is thrown here
                // before that value could be used.
                int rVal = c.Proxy.WebFeatureInstancesCount(out error);
                if (null != error)
                {
                    throw new Exception(error);
                }

                return rVal;
            }
        }

        public static List<string> WindowsServicesInstances()
        {
            using (var c = new MethodProxy("WindowsServicesInstances"))
            {
                string error;
                // The list is built in the other domain and comes back by value across the
                // marshalling boundary.
                var rVal = c.Proxy.WindowsServicesInstances(out error);

                if (null != error) 
                {
                    throw new Exception(error);
                }

                return rVal;
            }
        }

        public static int CountFeatureClasses()
        {
            using (var c = new MethodProxy("CountFeatureClasses"))
            {
                string error;
                int rVal = c.Proxy.CountFeatureClasses(out error);
                if (null != error)
                {
                    throw new Exception(error);
                }

                return rVal;
            }
	
	
        }

        public static void UninstallFeatureInstances()
        {
            using (var c = new MethodProxy("UninstallFeatureInstances"))
            {
                string error;
                // On partial failure, the thrown message holds one description per failed
                // instance, separated by line breaks.
                c.Proxy.UninstallFeatureInstances(out error);
                if (null != error)
                {
                    throw new Exception(error);
                }
            }
        }

        public static void UninstallFeatureClasses()
        {
            using (var c = new MethodProxy("UninstallFeatureClasses"))
            {
                string error;
                c.Proxy.UninstallFeatureClasses(out error);
                if (null != error)
                {
                    throw new Exception(error);
                }
            }
        }

        public static void UninstallFeatureClass(Guid classId)
        {
            using (var c = new MethodProxy("UninstallFeatureClass"))
            {
                string error;
                c.Proxy.UninstallFeatureClass(classId, out error);
                if (null != error)
                {
                    throw new Exception(error);
                }
            }
        }

        #endregion
        #region Internal code

        /// <summary>
        /// Runs inside the proxy's AppDomain, so the registry and controller it obtains belong to
        /// that domain, not to the caller's.
        /// </summary>
        private static int CountFeatureInstancesInternal(out string error)
        {
            error = null;
            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                return controller.FeatureInstances.Count;
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                return -1;
            }
        }

        private static int CountFeatureInstancesOfClassInternal(Guid classId, out string error)
        {
            error = null;
            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                // LINQ Count with the predicate visits every instance and counts those whose
                // feature class Type equals classId.
                return controller.FeatureInstances.Count(InstancesOfClass(classId));
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                return -1;
            }
        }

        private static Func<IFeatureInstance, bool> InstancesOfClass(Guid classId)
        {
            // Compares with Equals on the class Type, so an instance whose FeatureClass or Type is
            // null makes the count throw, which ends up in the error text.
            return f => f.FeatureClass.Type.Equals(classId);
        }

        private static int CountFeatureClassesInternal(out string error)
        {
            error = null;
            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                return controller.FeatureClasses.Count;
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                return -1;
            }

        }

        private static int WebFeatureInstancesCountInternal(out string error)
        {
            error = null;

            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                return controller.GetWebApplicationInstances().Count;
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                // Failure yields 0 here rather than -1 as in the other counts.
                return 0;
            }
        }

        private static List<string> WindowsServicesInstancesInternal(out string error)
        {
            error = null;

            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                // Maps each Windows service instance to the value stored under
                // "WindowsServiceName" in its read-only data.
                return controller.GetWindowsServiceInstances().Select(WindowsServiceNames()).ToList();
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                // On failure an empty list is returned alongside the error text.
                return new List<string>();				
            }
        }

        private static Func<IFeatureInstance, string> WindowsServiceNames()
        {
            return inst => inst.ReadOnlyData["WindowsServiceName"];
        }

        private static void UninstallFeatureInstancesInternal(out string error)
        {
            error = null;
            
            try
            {
                IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                            
                // Deletes only root instances, each with the flag passed as true; the effect on
                // child instances depends on DeleteInstance.
                foreach (var instance in controller.FindRootInstances())
                {
                    try 
                    {
                        controller.DeleteInstance(instance, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed delete is recorded and the loop continues, so one bad instance
                        // does not stop removal of the rest. Example: two failures give
                        // "desc1\r\ndesc2".
                        error = AddErrorMessage(error, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures in getting the controller or enumerating root
                // instances, appended after any per-instance errors.
                error = AddErrorMessage(error, ex);
            }
        }

        public static void UninstallFeatureClassesInternal(out string error)
        {
            error = null;

            try
            {
                // One delegate is passed as both output callbacks, so both kinds of message go to
                // the trace with the same prefix.
                Action<string> output = (string msg) => { Trace.WriteLine(string.Format("[UninstallerHelper::UninstallFeatureClassesInternal] {0}", msg)); };
                // The stopper scope wraps the whole removal and is disposed when the block ends,
                // including when an exception escapes.
                using (new ServiceTemporaryStopper(ServiceTemporaryStopper.BlockingServicesSafeForXd,
                    output, output)) {
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;

                    // The order is copied into an array so the logged order and the removal order
                    // are the same sequence.
                    Guid[] classUninstallList = controller.BuildFeatureClassUninstallList().ToArray();
                    Trace.WriteLine("Class removal order is as follows:");
                    foreach (Guid rClass in classUninstallList) {
                        // Every class is looked up before any removal starts, so a failed lookup
                        // aborts with nothing uninstalled.
                        Feature.FeatureClass rFeatureClass = controller.GetClass(rClass);
                        Trace.WriteLine(string.Format("{0} ({1})", rFeatureClass.Name, rClass));                        
                    }
                    Trace.WriteLine("Class removal order ends.");

                    // Classes are removed strictly in list order; the first exception ends the
                    // loop, leaves later classes installed and is reported as the error.
                    foreach (var entry in classUninstallList) {
                        controller.UninstallFeatureClass(entry);	

                    }
                }
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
            }
        }


        public static void UninstallFeatureClassInternal(Guid classId, out string error)
        {
            error = null;

            try
            {
                Action<string> output = (string msg) => { Trace.WriteLine(string.Format("[UninstallerHelper::UninstallFeatureClassInternal] {0}", msg)); };
                // Same stopper scope as the bulk removal, here around a single class.
                using (new ServiceTemporaryStopper(ServiceTemporaryStopper.BlockingServicesSafeForXd,
                    output, output)) {
                    Trace.WriteLine(string.Format("Attempting to unistall class: {0}", classId));
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    controller.UninstallFeatureClass(classId);
                }
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
            }
        }

        #endregion

        #region Helper methods

        [Localizable(false)]
        private static string AddErrorMessage(string error, Exception ex)
        {
            // Joins descriptions with CRLF. A null starting error yields just the new description,
            // so the first failure has no leading line break.
            return (error == null ? "" : error + "\r\n") + MakeErrorDescription(ex);
        }

        private static string MakeErrorDescription(Exception ex)
        {
            // Fills the resource format with the exception type's assembly-qualified name, the
            // message (or the full ToString when the message is empty) and the stack trace.
            return string.Format(Resources.ExceptionDescriptionFormat,
                ex.GetType().AssemblyQualifiedName,
                (string.IsNullOrEmpty(ex.Message) ? ex.ToString() : ex.Message),
                (ex.StackTrace));
        }

        #endregion

        #region Marshalled proxy

        /// <summary>
        /// Helper object for wrapping calls back into the assembly from programfiles - skirts the issue
        /// with loading the configuration file from the right place.
        /// </summary>
        class MarshalledProxy : MarshalByRefObject
        {
            /// <summary>
            /// Each method forwards to the matching static Internal method; because this object
            /// lives in the new domain, that code runs there too.
            /// </summary>
            public int CountFeatureInstances(out string error)
            {
                return CountFeatureInstancesInternal(out error);
            }

            public int CountFeatureInstancesOfClass(Guid classId, out string error)
            {
                return CountFeatureInstancesOfClassInternal(classId, out error);
            }

            public List<string> WindowsServicesInstances(out string error)
            {
                return WindowsServicesInstancesInternal(out error);				
            }

            public int WebFeatureInstancesCount(out string error)
            {
                return WebFeatureInstancesCountInternal(out error);
            }

            public int CountFeatureClasses(out string error)
            {
                return CountFeatureClassesInternal(out error);
            }

            public void UninstallFeatureInstances(out string errorMessage)
            {
                UninstallFeatureInstancesInternal(out errorMessage);
            }

            public void UninstallFeatureClasses(out string errorMessage)
            {
                UninstallFeatureClassesInternal(out errorMessage);
            }

            public void UninstallFeatureClass(Guid classId, out string errorMessage)
            {
                UninstallFeatureClassInternal(classId, out errorMessage);
            }
        }

        /// <summary>
        /// Scoped wrapper for talking to the marshalled proxy object
        /// </summary>
        class MethodProxy : IDisposable
        {
            private AppDomain ApplicationDomain { get; set; }
            internal MarshalledProxy Proxy { get; private set; } 

            /// <summary>
            /// Creates the domain and the remote proxy object; Dispose must be called to unload the
            /// domain again.
            /// </summary>
            internal MethodProxy([Localizable(false)] string appDomainName)
            {
                var ourAssembly = Assembly.GetExecutingAssembly();
                var assemblyLocation = ourAssembly.Location;

                // assembly is loaded from the program files private bin area - we want to pass it off
                // as a DLL living in the program files folder, even though we're installed in
                // the secondary extend folder.
                AppDomain hostDomain;
                // A separate ApplicationBase is set only for an assembly that is not in the GAC
                // and has a file location.
                if (!(ourAssembly.GlobalAssemblyCache) && !String.IsNullOrEmpty(assemblyLocation))
                {
                    // ApplicationBase becomes the folder holding this assembly, so it is probed
                    // from there; ConfigurationFile is set to an empty string.
                    var appDomainSetup = new AppDomainSetup
                                             {
                                                 ApplicationBase = new FileInfo(assemblyLocation).DirectoryName,
                                                 ConfigurationFile = ""
                                             };

                    // The new domain gets a copy of the current domain's evidence.
                    var evidence = new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence);

                    hostDomain = AppDomain.CreateDomain(appDomainName, evidence, appDomainSetup);
                }
                else
                {
                    // Not loaded from program files, ApplicationBase cannot be specified - use default domain setup
                    hostDomain = AppDomain.CreateDomain(appDomainName);
                }
                // Unhandled exceptions in the new domain are only traced by this handler.
                hostDomain.UnhandledException += AppDomainUnhandledException;

                ApplicationDomain = hostDomain;
                // Loads this same assembly into the new domain by full name and returns a
                // transparent proxy to the MarshalledProxy created there.
                Proxy = (MarshalledProxy)hostDomain.CreateInstanceAndUnwrap(
                    Assembly.GetExecutingAssembly().FullName, typeof(MarshalledProxy).FullName);
            }

            public void Dispose()
            {
                // The null check and reset make a second Dispose call do nothing.
                if (null != ApplicationDomain)
                {
                    AppDomain.Unload(ApplicationDomain);
                    ApplicationDomain = null;
                }
            }

            private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                Trace.WriteLine("An app domain threw an exception: " + e);
            }
        }

        #endregion
    }

}
