/*
 * Registered for installer tools through RunInstaller, it chains the in-memory trace module
 * installer.
 */
using System.Configuration.Install;
using System.ComponentModel;

namespace Obrotro.Diagnostics.Tracing
{
    [RunInstaller(true)]
    public class ComponentInstaller : Installer
    {
        public ComponentInstaller()
        {
            Installers.Add(new InMemoryTraceModuleInstaller());
        }
    }
}
