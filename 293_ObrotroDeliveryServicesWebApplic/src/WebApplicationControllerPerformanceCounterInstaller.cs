/*
 * Builds a PerformanceCounterInstaller for one multi-instance category and fills it with counter
 * definitions from ControllerActionPerformanceCounter.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.Mvc.PerformanceCounters;

namespace Obrotro.DeliveryServices.WebApplication.PerformanceCounters
{

    public class WebApplicationControllerPerformanceCounterInstaller
    {

        public static PerformanceCounterInstaller CreateInstaller()
        {
            // MultiInstance lets each counter hold separately named instances, so values are kept
            // apart rather than summed.
            PerformanceCounterInstaller installer = new PerformanceCounterInstaller
                                                    {
                                                        CategoryName = "Obrotro Delivery Services Web Application", 
                                                        CategoryHelp = "Obrotro Delivery Services Web Application",
                                                        CategoryType = PerformanceCounterCategoryType.MultiInstance
                                                    };
            // These counters are created under CategoryName when the installer runs.
            installer.Counters.AddRange(ControllerActionPerformanceCounter.CreateCounterCreationData());
            return installer;
        }

    }

}
