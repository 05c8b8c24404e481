using System;
using System.IO;
using System.Linq;

namespace Obrotro.DeliveryServices.Framework.Install
{
    public static class CodeLibraryUtilities
    {
        /// <summary>
        /// True when an assembly loaded in this application domain came from the given file.
        /// </summary>
        public static bool IsAssemblyLoaded(string assemblyPath)
        {
            string fullPath = Path.GetFullPath(assemblyPath);
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                .Any(assembly => string.Equals(Path.GetFullPath(assembly.Location), fullPath, StringComparison.OrdinalIgnoreCase));
        }
    }
}
