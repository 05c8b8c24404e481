/*
 * Registers this assembly's performance counters with Windows at install time. The installer is
 * built in the constructor, so an installer host such as InstallUtil sees one category holding
 * both the serialization and deserialization counters.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;

    /// <summary>
    /// The performance counter installer.
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountersInstaller"/> class.
        /// </summary>
        public CountersInstaller()
        {
            // Constants.Category serves as both the category name and its help text.
            // SingleInstance means each counter in the category has exactly one instance.
            var catInstaller = new PerformanceCounterInstaller
                                   {
                                       CategoryName = Constants.Category,
                                       CategoryHelp = Constants.Category,
                                       CategoryType = PerformanceCounterCategoryType.SingleInstance
                                   };

            // Both counter sets go into the same category object, so the category is created once
            // with every counter in it.
            catInstaller.Counters.AddRange(DeserializePerformanceCounter.CreateCounterCreationData());
            catInstaller.Counters.AddRange(SerializePerformanceCounter.CreateCounterCreationData());

            this.Installers.Add(catInstaller);
        }
    }
}
