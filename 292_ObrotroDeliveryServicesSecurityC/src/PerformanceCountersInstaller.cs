/*
 * Registers the claim counter's performance counter category with Windows when the assembly is
 * installed. It does this by adding one PerformanceCounterInstaller that the install tools run.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Counters
{
    /// <summary>
    /// RunInstaller(true) lets installutil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        public PerformanceCountersInstaller()
        {
            // SingleInstance means the counters in this category have no named instances. The help
            // text reuses the category name.
            PerformanceCounterInstaller performanceCounterInstaller = new PerformanceCounterInstaller
                                                                      {
                                                                          CategoryName = Constants.Category,
                                                                          CategoryHelp = Constants.Category,
                                                                          CategoryType =
                                                                              PerformanceCounterCategoryType.
                                                                              SingleInstance
                                                                      };
            // The counter definitions come from the counter class itself, so the installed names
            // match the ones it opens.
            performanceCounterInstaller.Counters.AddRange(DelegatedDirectoryClaimCounter.CreateCounterCreationData());

            this.Installers.Add(performanceCounterInstaller);
        }
    }
}
