/*
 * Installer class that installation tools find through RunInstaller(true); it bundles the
 * controller counter installer.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace Obrotro.DeliveryServices.WebApplication.PerformanceCounters
{

    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {

        public CountersInstaller()
        {
            // Child installers run as part of this installer's install and uninstall.
            Installers.AddRange(new[]
                                {
                                    WebApplicationControllerPerformanceCounterInstaller.CreateInstaller()
                                });
        }

    }

}
