/*
 * Registers the resources performance counter category at install time. It gathers the definitions
 * from each counter class's static factory into one single-instance category, which the counter
 * classes later open by the same category and counter names.
 */
using System.Diagnostics;
using System.Configuration.Install;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    /// <summary>
    /// Lets installer tooling such as InstallUtil discover and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        public PerformanceCountersInstaller()
        {
            PerformanceCounterInstaller performanceCounterCategory = new PerformanceCounterInstaller();
            performanceCounterCategory.CategoryName = PerformanceCounterConstants.Category;
            performanceCounterCategory.CategoryHelp = PerformanceCounterConstants.Category;
            // With a single-instance category, each counter holds one value and has no named
            // instances.
            performanceCounterCategory.CategoryType = PerformanceCounterCategoryType.SingleInstance;
            performanceCounterCategory.Counters.AddRange(FindAllResourcesCounter.CreateCounterCreationData());
            performanceCounterCategory.Counters.AddRange(FindResourceByIdCounter.CreateCounterCreationData());
            performanceCounterCategory.Counters.AddRange(IcaLaunchCounter.CreateCounterCreationData());
            performanceCounterCategory.Counters.AddRange(RadeLaunchCounter.CreateCounterCreationData());
            performanceCounterCategory.Counters.AddRange(FindSessionByIdCounter.CreateCounterCreationData());

            this.Installers.Add(performanceCounterCategory);
        }
    }
}
