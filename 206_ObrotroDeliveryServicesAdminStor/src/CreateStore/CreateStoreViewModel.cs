/*
 * Defines the create-store wizard's view model. It exposes each wizard page's view model as a
 * typed property, stored and fetched by string key through the WizardViewModelBase helpers. It
 * also surfaces the StoreSiteSummary produced by the creating step. Read StoreSiteSummary only
 * once Creating holds a CreatingStoreViewModel; until then it is null.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore
{
    public class CreateStoreViewModel : WizardViewModelBase
	{
	    public CreateStoreViewModel()
	    {
	        // The wizard is identified by this fixed id, which is set once here and not changed
	        // anywhere else in this class.
	        WizardId = "CreateStore";
	    }

        /// <summary>
        /// the StoreSiteSummary which created by the CreatingStoreViewModel
        /// </summary>
	    public StoreSiteSummary StoreSiteSummary
	    {
	        get
	        {
	            // Creating comes from the base class and may hold any creating view model. The
	            // as-cast yields null when it is unset or of another type, so this property
	            // returns null instead of throwing in those cases.
	            var creatingStoreViewModel = Creating as CreatingStoreViewModel;
	            return creatingStoreViewModel == null ? null : creatingStoreViewModel.StoreSiteSummary;
	        }
	    }

        /// <summary>
        /// view model for GettingStarted.xaml
        /// </summary>
		public WizardPageGettingStartedViewModel GettingStarted
		{
			// Each page property pairs a getter and a setter on the same string key, here equal to
			// the property name. Both keys must stay identical, or a page stored through the
			// setter would not be found by the getter.
			get { return GetViewModel<WizardPageGettingStartedViewModel>("GettingStarted"); }
			set { SetViewModel("GettingStarted", value); }
		}

		/// <summary>
		/// view model for ServiceLocation.xaml
		/// </summary>
		public StoreServiceLocationViewModel ServiceLocation
		{
			get { return GetViewModel<StoreServiceLocationViewModel>("ServiceLocation"); }
			set { SetViewModel("ServiceLocation", value); }
		}

		/// <summary>
		/// view model for WebReceiver.xaml
		/// </summary>
		public CreateWebReceiverViewModel CreateWebReceiverViewModel
		{
			get { return GetViewModel<CreateWebReceiverViewModel>("CreateWebReceiverViewModel"); }
			set { SetViewModel("CreateWebReceiverViewModel", value); }
		}

        /// <summary>
        /// view model for XenAppServices.xaml
        /// </summary>
        public WizardPageXenAppServicesViewModel XenAppServices
		{
			get { return GetViewModel<WizardPageXenAppServicesViewModel>("XenAppServices"); }
			set { SetViewModel("XenAppServices", value); }
		}

        /// <summary>
        /// view model for RemoteAccess.xaml
        /// </summary>
        public WizardPageRemoteAccessViewModel RemoteAccess
		{
			get { return GetViewModel<WizardPageRemoteAccessViewModel>("RemoteAccess"); }
			set { SetViewModel("RemoteAccess", value); }
		}

        /// <summary>
        /// view model for AuthMethods.xaml
        /// </summary>
        public WizardPageAuthMethodsViewModel AuthMethods
		{
			get { return GetViewModel<WizardPageAuthMethodsViewModel>("AuthMethods"); }
			set { SetViewModel("AuthMethods", value); }
		}

        /// <summary>
        /// view model for DelieveryControllers.xaml
        /// </summary>
        public WizardPageDeliveryControllersViewModel DeliveryController
		{
			get { return GetViewModel<WizardPageDeliveryControllersViewModel>("DeliveryController"); }
			set { SetViewModel("DeliveryController", value); }
		}

		/// <summary>
		/// view model for XmlService.xaml
		/// </summary>
		public WizardPageXMLServiceViewModel XMLService
		{
			get { return GetViewModel<WizardPageXMLServiceViewModel>("XMLService"); }
			set { SetViewModel("XMLService", value); }
		}

	}
}
