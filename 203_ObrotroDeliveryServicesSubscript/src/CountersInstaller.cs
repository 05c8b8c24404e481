using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    using System.Configuration.Install;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// Performance counters installer.
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        /// <summary>
        /// Creates the category and counters when the assembly is run through an installer tool;
        /// the counters are not created at run time.
        /// </summary>
        private readonly PerformanceCounterInstaller countersInstaller;

        /// <summary>
        /// Initializes a new instance of the <see cref="CountersInstaller"/> class.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// <para>The category, counter, or instance name for a counter is invalid. The limit on the category name is 80 characters; the limit for counter and instance names is 32 characters. Also, counter and instance names cannot contain a backslash (\).</para>
        /// <para>-or-</para>
        /// <para>The instance name specified for the counter is invalid because it is null. This occurs if you call <see cref="M:System.Diagnostics.PerformanceCounterCategory.CreateCategory(System.String,System.String,System.Diagnostics.PerformanceCounterCategoryType,System.String,System.String)"/> by passing a null or empty instance name.</para>
        /// <para>-or-</para>
        /// <para>The category is a custom single-instance category, and the counter collection contains one or more counters with a null instance name. </para>
        /// <para>-or-</para>
        /// <para>The category is a custom multiple-instance category, and the counter collection contains one or more counters with an instance name that is either null or empty.</para>
        /// <para>-or-</para>
        /// <para>The category exists but is not a custom category.</para>
        /// <para>-or-</para>
        /// <para>The category name was not specified; or, the counter collection is empty or null.</para>
        /// </exception>
        public CountersInstaller()
        {
            // ReSharper disable once UseObjectOrCollectionInitializer
            this.countersInstaller = new PerformanceCounterInstaller
            {
                CategoryName = PerformanceCounterConstants.Category,
                CategoryHelp = PerformanceCounterConstants.Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // Each counter name must be identical to the one SynchronisationMetrics opens, or that
            // counter will not be found in the category. The constants in
            // PerformanceCounterConstants keep the two sides matched.
            this.countersInstaller.Counters.AddRange(Int64ItemsCounter.CreateCounterCreationData(PerformanceCounterConstants.SubscriptionsSynchronisingCounter));
            // The category is single-instance, so these counters take no instance name. Adding a
            // counter here means recreating the category, because existing categories are not
            // extended.
            this.countersInstaller.Counters.AddRange(Int64ItemsCounter.CreateCounterCreationData(PerformanceCounterConstants.SubscriptionsFoundCounter));
            this.countersInstaller.Counters.AddRange(Int64ItemsCounter.CreateCounterCreationData(PerformanceCounterConstants.SubscriptionsSynchronisedCounter));

            // Registering the nested installer makes install and uninstall create and remove the
            // category together with this installer.
            this.Installers.AddRange(
                new Installer[] { this.countersInstaller });
        }
    }
}
