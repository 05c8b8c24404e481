/*
 * Wraps a RemoteAccessViewModel as a wizard page and copies its validity and invalid reason onto
 * the page when the wizard asks for validation. It subscribes to StoreCreationDetailsEvent so it
 * can hide itself for anonymous stores, and unsubscribes when disposed.
 */
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class WizardPageRemoteAccessViewModel : WizardPageViewModelBase
    {
        public WizardPageRemoteAccessViewModel()
        {
            var eventAggregator = IoC.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<StoreCreationDetailsEvent>().Subscribe(OnStoreCreationDetails);
            RemoteAccessViewModel = new RemoteAccessViewModel();
        }

        /// <summary>
        /// The "new" modifier hides the base property, so the inner RemoteAccessViewModel gets the
        /// dispatcher only when it is set through this type; setting it through a base-class
        /// reference skips that step.
        /// </summary>
        public new Dispatcher Dispatcher
        {
            get { return base.Dispatcher; }
            set
            {
                base.Dispatcher = value;
                RemoteAccessViewModel.Dispatcher = value;
            }
        }


        public RemoteAccessViewModel RemoteAccessViewModel
        {
            get; private set;
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageRemoteAccess_DisplayName; }
        }

        public override string DescriptionText
        {
            get { return Resources.WizardPageRemoteAccess_Description; }
        }

        public override string TitleText
        {
            get 
            {
                return Resources.WizardPageRemoteAccess_Title;
            }
        }

        public override void OnShow()
        {
        }

        /// <summary>
        /// Validate the current wizard page data.
        /// </summary>
        protected void Validate()
        {
            // The page has no checks of its own; its validity and reason are whatever the inner
            // model reports at this moment.
            IsValid = RemoteAccessViewModel.IsValid;
            InvalidReason = RemoteAccessViewModel.InvalidReason;
        }

        public override void UpdateIsValidFlags()
        {
            Validate();
        }

        #region IDisposable members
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

        #region Private members
        private void OnStoreCreationDetails(StoreCreationDetailsEventArgs eventArgs)
        {
            // Visibility is re-evaluated on every event, so switching the store back to
            // non-anonymous shows the page again.
            IsVisible = !eventArgs.CreateStoreViewModel.ServiceLocation.IsAnonymousStore;
        }

        #endregion
    }
}
