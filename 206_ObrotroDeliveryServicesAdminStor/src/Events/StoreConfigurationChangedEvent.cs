using Obrotro.DeliveryServices.Admin.Stores.Model;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Stores
{
    /// <summary>
    /// Published with a store whose configuration was changed and saved.
    /// </summary>
    public class StoreConfigurationChangedEvent : CompositePresentationEvent<StoreSiteSummary>
    {
    }
}
