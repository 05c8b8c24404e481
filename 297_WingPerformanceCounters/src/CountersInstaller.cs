/*
 * Registers this assembly's performance counter category at install time. The constructor builds
 * one multi-instance category installer. Both its name and its help text come from
 * WingNetworkPerformanceCounter.Category, and it is filled with that class's counter creation
 * data.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;

namespace WingPerformanceCounters
{
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            PerformanceCounterInstaller perfCounterInstallers = new PerformanceCounterInstaller
            {
                CategoryName = WingNetworkPerformanceCounter.Category,
                CategoryHelp = WingNetworkPerformanceCounter.Category,
                CategoryType = PerformanceCounterCategoryType.MultiInstance
            };
            perfCounterInstallers.Counters.AddRange(WingNetworkPerformanceCounter.CreateCounterCreationData());
            Installers.Add(perfCounterInstallers);
        }
    }
}
