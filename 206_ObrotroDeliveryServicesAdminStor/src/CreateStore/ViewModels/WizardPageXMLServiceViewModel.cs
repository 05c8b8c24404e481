/*
 * Runs the XML service wizard page, where the user lists the delivery controllers to use for
 * authentication. On its first show the page seeds its own list from the delivery-controllers
 * page, leaving out discovery and basic farms. Later shows keep whatever the user has edited. The
 * page is valid while at least one controller is listed, and this is rechecked on every property
 * change of the list's view model. It also hides itself for anonymous stores through
 * StoreCreationDetailsEvent.
 */
using System.ComponentModel;
using System.Linq;
using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class WizardPageXMLServiceViewModel : WizardPageViewModelBase
    {
        private DeliveryControllersViewModel deliveryControllersViewModel;
        /// <summary>
        /// Makes the seeding in OnShow a one-time step, so returning to the page does not add the
        /// copied controllers again.
        /// </summary>
        private bool neverShown = true;

        public WizardPageXMLServiceViewModel(WizardPageDeliveryControllersViewModel deliveryControllers)
        {
            DeliveryControllersViewModel = new DeliveryControllersViewModel();
            PreConfiguredDeliveryControllersViewModel = deliveryControllers;
            // Marks this page's own list as the one used for the authentication service; it is a
            // separate instance from the delivery-controllers page's list.
            DeliveryControllersViewModel.IsForAuthService = true;

            var eventAggregator = IoC.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<StoreCreationDetailsEvent>().Subscribe(OnStoreCreationDetails);    
        }

        public WizardPageDeliveryControllersViewModel PreConfiguredDeliveryControllersViewModel
        {
            get; private set;
        }

        public DeliveryControllersViewModel DeliveryControllersViewModel
        {
            get
            {
                return deliveryControllersViewModel;
            }

            // Moves the PropertyChanged handler from the old instance to the new one, so a
            // replaced model no longer triggers revalidation; null is accepted and leaves no
            // handler attached.
            set
            {
                if (deliveryControllersViewModel != null)
                {
                    deliveryControllersViewModel.PropertyChanged -= OnDeliveryControllersViewModelPropertyChanged;
                }

                deliveryControllersViewModel = value;

                if (deliveryControllersViewModel != null)
                {
                    deliveryControllersViewModel.PropertyChanged += OnDeliveryControllersViewModelPropertyChanged;
                }
            }
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageXmlServiceViewModel_DisplayName; }
        }

        public override string TitleText
        {
            get { return Resources.WizardPageXmlServiceViewModel_Title; }
        }

        public override string DescriptionText
        {
            get { return Resources.WizardPageXmlServiceViewModel_DescriptionText; }
        }

        public override void UpdateIsValidFlags()
        {
            // Example: if the farms page had three controllers and one belongs to a discovery
            // farm, two are copied, so the count is 2 and the page is valid. If every one was a
            // discovery or basic farm, the count is 0 and both IsValid and HasAllData are false.
            IsValid = DeliveryControllersViewModel.DeliveryControllers.Count > 0;
            HasAllData = IsValid;
        }

        /// <summary>
        /// When the user clicked back button on this page, we should not reset the controller list. 
        /// </summary>
        public override void OnShow()
        {
            if (neverShown)
            {
                // Copy controllers from farms page to XMLService page,
                // leaving out discovery and basic farms.
                DeliveryControllersViewModel.DeliveryControllers.AddRange(
                    PreConfiguredDeliveryControllersViewModel.DeliveryControllersViewModel.DeliveryControllers
                    .Where(x => x.Farm.FarmType != FarmType.DiscoveryFarm && x.Farm.FarmType != FarmType.BasicFarm));

                neverShown = false;
            }
        }

        /// <summary>
        /// Every property change revalidates, whatever the property name.
        /// </summary>
        private void OnDeliveryControllersViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateIsValidFlags();
        }

        #region IDisposable members
        /// <summary>
        /// Removes the subscription made in the constructor, and only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var eventAggregator = IoC.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<StoreCreationDetailsEvent>().Unsubscribe(OnStoreCreationDetails);    
            }

            base.Dispose(disposing);
        }

        #endregion
        private void OnStoreCreationDetails(StoreCreationDetailsEventArgs eventArgs)
        {
            IsVisible = !eventArgs.CreateStoreViewModel.ServiceLocation.IsAnonymousStore;
        }
    }
}
