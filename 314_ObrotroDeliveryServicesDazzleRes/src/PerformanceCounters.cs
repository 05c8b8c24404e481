/*
 * Defines performance counters for the resources controller and the installer that registers them.
 * Each counter class passes the shared category name and its own counter name to
 * AveragingRateTotalCounter. Each also exposes a static CreateCounterCreationData that forwards
 * the same counter name to the base helper. CountersInstaller collects the creation data from all
 * six counter classes into one category, so any new counter class must also be added there.
 */
using System.ComponentModel;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Configuration.Install;

namespace Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters
{
    public class ConvertResourcesCounter : AveragingRateTotalCounter
    {
        public ConvertResourcesCounter() : base("Obrotro Dazzle Resources Controller", "List Convert Resources") { }

        /// <summary>
        /// The new modifier hides the base class member of the same name, so the installer can call
        /// it on each class. The name passed here must equal the one given to the constructor, or
        /// the installed counter and the counter this instance writes to would differ.
        /// </summary>
        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData("List Convert Resources");
        }
    }

    public class GetImageWholeBodyCounter : AveragingRateTotalCounter
    {
        public GetImageWholeBodyCounter() : base("Obrotro Dazzle Resources Controller", "Image Response Whole Body") { }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData("Image Response Whole Body");
        }
    }

    public class ListWithoutAutoProvisionBodyCounter : AveragingRateTotalCounter
    {
        public ListWithoutAutoProvisionBodyCounter() : base("Obrotro Dazzle Resources Controller", "ListWithoutAutoProvision Whole Body") { }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData("ListWithoutAutoProvision Whole Body");
        }
    }

    public class UpdateResourcesImageCacheCounter : AveragingRateTotalCounter
    {
        public UpdateResourcesImageCacheCounter() : base("Obrotro Dazzle Resources Controller", "Update Resources Image Cache") { }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData("Update Resources Image Cache");
        }
    }

    public class ListSessionsBodyCounter : AveragingRateTotalCounter
    {
        public ListSessionsBodyCounter() : base("Obrotro Dazzle Resources Controller", "List Sessions Whole Body") { }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData("List Sessions Whole Body");
        }
    }

    /// <summary>
    /// RunInstaller(true) lets installation tools such as InstallUtil find and run this installer
    /// in the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {

        public CountersInstaller()
        {
            // The category name doubles as its help text. SingleInstance means these counters have
            // no named instances, matching the constructors, which pass only category and counter
            // names.
            var counterInstaller = new PerformanceCounterInstaller
            {
                CategoryName = CounterConstants.Category,
                CategoryHelp = CounterConstants.Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // The category is created only with the counters added in these calls. A counter class
            // left out here would name a counter that does not exist in the installed category.
            counterInstaller.Counters.AddRange(ListBodyCounter.CreateCounterCreationData());
            counterInstaller.Counters.AddRange(ListWithoutAutoProvisionBodyCounter.CreateCounterCreationData());
            counterInstaller.Counters.AddRange(ListSessionsBodyCounter.CreateCounterCreationData());
            counterInstaller.Counters.AddRange(GetImageWholeBodyCounter.CreateCounterCreationData());
            counterInstaller.Counters.AddRange(UpdateResourcesImageCacheCounter.CreateCounterCreationData());
            counterInstaller.Counters.AddRange(ConvertResourcesCounter.CreateCounterCreationData());

            Installers.Add(counterInstaller);
        }
    }

    public class ListBodyCounter : AveragingRateTotalCounter
    {
        public ListBodyCounter() : base("Obrotro Dazzle Resources Controller", "List Whole Body") { }

        public new static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData("List Whole Body");
        }
    }

    /// <summary>
    /// These values repeat the literals used by the counter classes and must stay identical to
    /// them; within this file only Category is read.
    /// </summary>
    public static class CounterConstants
    {
        public const string Category = "Obrotro Dazzle Resources Controller";
        public const string ListBodyCounter = "List Whole Body";
        public const string ListWithoutAutoProvisionBodyCounter = "ListWithoutAutoProvision Whole Body";
        public const string ListConvertResources = "List Convert Resources";
        public const string UpdateResourcesImageCacheCounter = "Update Resources Image Cache";
        public const string ResourceImageCounter = "Image Response Whole Body";
        public const string ListSessionsBodyCounter = "List Sessions Whole Body";
    }
}
