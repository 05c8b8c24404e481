namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Represents a proxy class so a method can be resolved in another app domain
    /// </summary>
    internal class MethodProxy : IDisposable
    {
        internal AppDomain ApplicationDomain { get; set; }

        internal MarshalledProxy Proxy { get; set; }

        /// <summary>
        /// Builds a separate app domain so the feature calls run there and their loaded assemblies
        /// go away when the domain is unloaded.
        /// </summary>
        internal MethodProxy(string appDomainName)
        {
            AppDomain appDomain;

            Assembly executing = Assembly.GetExecutingAssembly();
            string assemblyLocation = executing.Location;

            // Bug 190834 - Removed call to "Assembly.GetExecutingAssembly().CodeBase.Substring(8)" because it caused issues where
            // the AppBase path would be created to include the query string 'version=...ProcessorArcheticture=' and this in turn
            // was interpreted by the CLR as a .Net Directory (even though no such directory existed thereafter), this then caused
            // the CLR to throw an exception stating "The Application base of the parent AppDomain must match the child AppDomain".
            // This only happend on occasion when initializing a DB instance.
            if (!executing.GlobalAssemblyCache && !string.IsNullOrEmpty(assemblyLocation))
            {
                // not running in GAC and location is not empty
                var fileInfo = new System.IO.FileInfo(assemblyLocation);
                var appDomainSetup = new AppDomainSetup()
                {
                    ApplicationBase = fileInfo.DirectoryName,
                    ConfigurationFile = string.Empty
                };

                var evidence = AppDomain.CurrentDomain.Evidence;
                // The evidence is copied rather than shared, so the child domain gets its own
                // instance built from the current domain's evidence.
                var copiedEvidence = new System.Security.Policy.Evidence(evidence);
                appDomain = AppDomain.CreateDomain(appDomainName, copiedEvidence, appDomainSetup);
            }
            else
            {
                appDomain = AppDomain.CreateDomain(appDomainName);
            }

            // This handler does nothing, so exceptions raised in the child domain are neither
            // logged nor handled here.
            appDomain.UnhandledException += AppDomainUnhandledException;

            this.ApplicationDomain = appDomain;

            // CreateInstanceAndUnwrap returns a remoting proxy; calls on it run inside the child
            // domain.
            this.Proxy =
                (MarshalledProxy)appDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(MarshalledProxy).FullName);
        }

        /// <summary>
        /// Unloading the domain makes Proxy unusable; calls made through it after Dispose will
        /// fail.
        /// </summary>
        public void Dispose()
        {
            // Setting ApplicationDomain to null makes a second Dispose a no-op.
            if (this.ApplicationDomain != null)
            {
                AppDomain.Unload(ApplicationDomain);
                this.ApplicationDomain = null;
            }
        }

        private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Represents a class that will be marshalled across app domains
        /// </summary>
        internal class MarshalledProxy : MarshalByRefObject
        {
            public void RemoveConfiguredInstances()
            {
                FeatureUtils.RemoveConfiguredInstances();
            }

            public void RemoveFeatureClasses()
            {
                FeatureUtils.RemoveFeatureClasses();
            }
        }
    }
}
