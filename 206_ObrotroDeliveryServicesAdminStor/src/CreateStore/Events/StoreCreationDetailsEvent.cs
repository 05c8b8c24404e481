using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events
{
    /// <summary>
    /// Event to publish the data applicable to the store creation in the wizard. 
    /// </summary>
    public class StoreCreationDetailsEvent : CompositePresentationEvent<StoreCreationDetailsEventArgs>
    {
    }

    /// <summary>
    /// This class hold the store creation details
    /// </summary>
    public class StoreCreationDetailsEventArgs
    {
        public StoreCreationDetailsEventArgs(CreateStoreViewModel createStoreViewModel)
        {
            CreateStoreViewModel = createStoreViewModel;
        }

        public CreateStoreViewModel CreateStoreViewModel { get; private set; }
    }
}
