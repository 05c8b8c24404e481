/*
 * Backs the delivery-controllers wizard page by wrapping a DeliveryControllersViewModel. Any
 * property change on the wrapped model revalidates the page, which is valid and complete only
 * while at least one delivery controller is listed. A StoreCreationDetailsEvent subscription
 * records whether the store is anonymous. That flag sets the visibility of the anonymous helper
 * text, which is refreshed in OnShow and on controller changes. Dispose removes the subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    /// <summary>
    /// Delivery Controllers view model
    /// </summary>
    public class WizardPageDeliveryControllersViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Set to Collapsed by the constructor and made Visible only for anonymous stores.
        /// </summary>
        private Visibility anonymousHelperTextVisibility;
        /// <summary>
        /// Always assigned through the property, so the PropertyChanged handler follows the current
        /// instance.
        /// </summary>
        private DeliveryControllersViewModel deliveryControllersViewModel;

        /// <summary>
        /// New instance of DeliveryControllersViewModel 
        /// </summary>
        public WizardPageDeliveryControllersViewModel()
            : this(new DeliveryControllersViewModel())
        {
        }

        /// <summary>
        /// Instance of DeliveryControllersViewModel
        /// </summary>
        public WizardPageDeliveryControllersViewModel(DeliveryControllersViewModel deliveryControllersViewModel)
        {
            // The page starts incomplete until Validate finds at least one controller.
            this.HasAllData = false;
            // Assigning through the setter attaches the change handler that keeps validation
            // current.
            this.DeliveryControllersViewModel = deliveryControllersViewModel;
            this.AnonymousHelperTextVisibility = Visibility.Collapsed;

            var eventAggregator = IoC.Resolve<IEventAggregator>();
            // The handler runs on the publisher's thread. Passing false means the event keeps only
            // a weak reference, so the subscription alone does not keep this view model alive.
            eventAggregator.GetEvent<StoreCreationDetailsEvent>().Subscribe(OnStoreCreationDetails, ThreadOption.PublisherThread, false);
        }

        /// <summary>
        /// Set only by the store-creation event, and stays false until one arrives.
        /// </summary>
        private bool IsAnonymousStore { get; set; }

        /// <summary>
        /// Gets the name to display
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Resources.WizardPageDeliveryControllers_DisplayName;
            }
        }

        /// <summary>
        /// Gets the TitleText
        /// </summary>
        public override string TitleText
        {
            get
            {
                return Resources.WizardPageDeliveryControllers_Title;
            }
        }

        /// <summary>
        /// Gets the DescriptionText
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return Resources.WizardPageDeliveryControllers_Description;
            }
        }

        /// <summary>
        /// Gets, sets AnonymousHelperTextVisibility
        /// </summary>
        public Visibility AnonymousHelperTextVisibility
        {
            get
            {
                return this.anonymousHelperTextVisibility;
            }
            set
            {
                // Unlike the other setters here, this one raises PropertyChanged even when the
                // value is unchanged.
                this.anonymousHelperTextVisibility = value;
                this.OnPropertyChanged("AnonymousHelperTextVisibility");
            }
        }

        /// <summary>
        /// Gets, sets the delivery controllers
        /// </summary>      
        public DeliveryControllersViewModel DeliveryControllersViewModel
        {
            get
            {
                return this.deliveryControllersViewModel;
            }
            private set
            {
                // Detaching from the old instance first stops a replaced model from still
                // triggering validation on this page.
                if (this.deliveryControllersViewModel != null)
                {
                    this.deliveryControllersViewModel.PropertyChanged -= OnDeliveryControllersViewModelPropertyChanged;
                }
                this.deliveryControllersViewModel = value;
                if (this.deliveryControllersViewModel != null)
                {
                    this.deliveryControllersViewModel.PropertyChanged += OnDeliveryControllersViewModelPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Invoked when the wizard page is displayed to the user
        /// </summary>
        public override void OnShow()
        {
            // Reapplies the anonymous flag each time the page is shown, because the event handler
            // only stores the flag.
            this.SetAnonymousHelperTextVisibility();
        }

        /// <summary>
        /// Validations
        /// </summary>
        protected void Validate()
        {
            // With an empty list, IsValid and HasAllData are false and the enter-a-controller
            // message is set; with one or more controllers, both are true and the reason is null.
            // DeliveryControllers must not be null.
            this.IsValid = this.DeliveryControllersViewModel.DeliveryControllers.Count > 0;
            this.HasAllData = this.IsValid;
            this.InvalidReason = this.IsValid ? null : Resources.WizardPageDeliveryControllers_Enter_a_valid_delivery_controller;
        }

        private void OnDeliveryControllersViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for every property name raised, not only for changes to the list.
            this.Validate();
            this.SetAnonymousHelperTextVisibility();
        }

        private void SetAnonymousHelperTextVisibility()
        {
            this.AnonymousHelperTextVisibility = this.IsAnonymousStore ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void UpdateIsValidFlags()
        {
            // An explicit request from the wizard uses the same rule as change-driven validation.
            this.Validate();
        }

        /// <summary>
        /// Disposes the instance of this class
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The aggregator is resolved again rather than kept from the constructor, and only
                // the managed-disposal path unsubscribes.
                var eventAggregator = IoC.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<StoreCreationDetailsEvent>().Unsubscribe(OnStoreCreationDetails);
            }
            base.Dispose(disposing);
        }

        private void OnStoreCreationDetails(StoreCreationDetailsEventArgs eventArgs)
        {
            // Only stores the flag. The helper text updates on the next OnShow or controller
            // change.
            this.IsAnonymousStore = eventArgs.CreateStoreViewModel.ServiceLocation.IsAnonymousStore;
        }
    }
}
