using Obrotro.DeliveryServices.Admin.Stores.Model;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Stores
{
    /// <summary>
    /// Published with the store selected in the stores node (null when none).
    /// </summary>
    public class StoreSelectionChangedEvent : CompositePresentationEvent<StoreSiteSummary>
    {
    }
}
