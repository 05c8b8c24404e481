using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Mvc
{
    /// <summary>
    /// Runs the web application's startup modules (the IStartupModule components of the container)
    /// through their lifecycle; each phase runs over all modules before the next starts.
    /// </summary>
    public static class StartupModulesHelper
    {
        private static List<IStartupModule> modules;

        /// <summary>
        /// Resolves the modules and calls PreRegisterComponents, RegisterComponents and
        /// PostRegisterComponents on each.
        /// </summary>
        public static void RunStartupModules()
        {
            modules = RunPhase("resolving the startup modules", () => ServiceLocation.GetAllInstances<IStartupModule>().ToList());
            RunPhase("pre-registering components", () => modules.ForEach(module => module.PreRegisterComponents()));
            RunPhase("registering components", () => modules.ForEach(module => module.RegisterComponents()));
            RunPhase("post-registering components", () => modules.ForEach(module => module.PostRegisterComponents()));
        }

        /// <summary>
        /// Calls Initialize on the modules RunStartupModules ran.
        /// </summary>
        public static void Initialize()
        {
            RunPhase("initializing", () => (modules ?? new List<IStartupModule>()).ForEach(module => module.Initialize()));
        }

        private static void RunPhase(string phase, Action action)
        {
            RunPhase(phase, () => { action(); return 0; });
        }

        private static T RunPhase<T>(string phase, Func<T> action)
        {
            try
            {
                TraceHelper.Tracer.WriteInformation("Startup modules: {0}", phase);
                return action();
            }
            catch (Exception ex)
            {
                throw new StartupModuleException("Startup modules failed while " + phase, ex);
            }
        }
    }
}
