/*
 * Creates the delegated explicit authentication performance counter category at install time:
 * RunInstaller lets install tools find this class, and its constructor fills one
 * PerformanceCounterInstaller with both counter classes' creation data.
 */
namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters
{
    #region Using directives

    using System.Configuration.Install;

    #endregion

    /// <summary>
    /// The performance counters installer.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class PerformanceCountersInstaller : Installer
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceCountersInstaller"/> class.
        /// </summary>
        public PerformanceCountersInstaller()
        {
            var i = new System.Diagnostics.PerformanceCounterInstaller
                {
                    CategoryName = Constants.Category,
                    CategoryHelp = Constants.Category,
                    CategoryType = System.Diagnostics.PerformanceCounterCategoryType.SingleInstance
                };

            // Both counter sets go under the same category that the counters' constructors read
            // from.
            i.Counters.AddRange(DelegatedExplicitAuthenticateCounter.CreateCounterCreationData());
            i.Counters.AddRange(ChangePasswordCounter.CreateCounterCreationData());

            // Registered as a child installer, it runs during install and uninstall.
            Installers.Add(i);
        }

        #endregion
    }
}
