/*
 * Creates the "Obrotro Receiver for Web" performance counter category at install time. It gathers
 * the counter creation data from each of the five counter classes into one child installer.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.Web.PerformanceCounters
{
	/// <summary>
	/// RunInstaller(true) lets installer tools find and run this installer from the assembly.
	/// </summary>
	[RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        public const string Category = "Obrotro Receiver for Web";

        public PerformanceCountersInstaller()
        {
            // The category name also serves as its help text.
            PerformanceCounterInstaller performanceCounterInstaller = new PerformanceCounterInstaller
            {
                CategoryName = Category,
                CategoryHelp = Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // The five AddRange calls create every counter in the category together.
            performanceCounterInstaller.Counters.AddRange(LoginAttemptPerformanceCounter.CreateCounterCreationData());
            performanceCounterInstaller.Counters.AddRange(ListResourcesPerformanceCounter.CreateCounterCreationData());
            performanceCounterInstaller.Counters.AddRange(IconPerformanceCounter.CreateCounterCreationData());
            performanceCounterInstaller.Counters.AddRange(LaunchStatusPerformanceCounter.CreateCounterCreationData());
            performanceCounterInstaller.Counters.AddRange(LaunchIcaPerformanceCounter.CreateCounterCreationData());

            // Adding it to Installers runs it during this installer's install and uninstall.
            Installers.Add(performanceCounterInstaller);
        }

	}
	
}
