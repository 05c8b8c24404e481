using System;
using System.IO;
using System.Reflection;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.WebApplication
{
    /// <summary>
    /// Lets the application load the suite's shared assemblies from the install folder (the platform
    /// registry's InstallDir) when they are not in its own bin folder.
    /// </summary>
    internal static class CommonDllHelper
    {
        private static string commonDllPath;

        internal static void RegisterCommonDLLPath()
        {
            var installDir = StoreFrontRegistry.GetPlatformProperty(DSRegistry.InstallDirValueName) as string;
            if (string.IsNullOrEmpty(installDir) || !Directory.Exists(installDir))
            {
                MvcApplication.Tracer.WriteInformation("No common DLL path: the install folder is not set or missing");
                return;
            }

            if (commonDllPath == null)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveFromCommonDllPath;
            }

            commonDllPath = installDir;
            MvcApplication.Tracer.WriteInformation("Common DLL path: {0}", installDir);
        }

        private static Assembly ResolveFromCommonDllPath(object sender, ResolveEventArgs args)
        {
            var path = Path.Combine(commonDllPath, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }
    }
}
