/*
 * Registers one single-instance performance counter category for JWT tokens. The category contains
 * the counters defined by both the deserialization and the serialization counter classes, so that
 * installer tooling creates all of them together.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.PerformanceCounters
{
    using System.Configuration.Install;
    using System.Diagnostics;

    /// <summary>
    /// Token counters installer.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountersInstaller" /> class.
        /// </summary>
        public CountersInstaller()
        {
            var installer = new PerformanceCounterInstaller
            {
                CategoryName = Constants.Category, 
                CategoryHelp = Constants.Category, 
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // The counter names for both operations go into one category, so those names must not
            // collide.
            installer.Counters.AddRange(DeserializePerformanceCounter.CreateCounterCreationData());
            installer.Counters.AddRange(SerializePerformanceCounter.CreateCounterCreationData());

            this.Installers.Add(installer);
        }
    }
}
