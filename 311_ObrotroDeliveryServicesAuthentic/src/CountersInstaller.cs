/*
 * Installs the single-instance "Obrotro AG Basic" category holding the AG callback counters.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters
{
    /// <summary>
    /// RunInstaller(true) lets installation tools such as InstallUtil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            PerformanceCounterInstaller installer = new PerformanceCounterInstaller
            {
                CategoryName = "Obrotro AG Basic",
                CategoryHelp = "Obrotro AG Basic",
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };
            // Creation data comes from the counter class itself, so the installed names stay in
            // step with the names the counter uses.
            installer.Counters.AddRange(AGCallbackCounter.CreateCounterCreationData());
            Installers.Add(installer);
        }
    }
}
