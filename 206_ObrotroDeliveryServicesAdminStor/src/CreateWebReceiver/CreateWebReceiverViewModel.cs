using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SetReceiverExperience;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SpecifyAuthMethods;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver
{
    /// <summary>
    /// Wizard view model for creating a Receiver for Web site; each page's view model is stored by
    /// its key, as CreateStoreViewModel does.
    /// </summary>
    public class CreateWebReceiverViewModel : WizardViewModelBase
    {
        public CreateWebReceiverViewModel()
        {
            WizardId = "CreateWebReceiver";
        }

        public WebReceiverServiceLocationViewModel ServiceLocation
        {
            get { return GetViewModel<WebReceiverServiceLocationViewModel>("ServiceLocation"); }
            set { SetViewModel("ServiceLocation", value); }
        }

        public SiteUrlViewModel SiteUrl
        {
            get { return GetViewModel<SiteUrlViewModel>("SiteUrl"); }
            set { SetViewModel("SiteUrl", value); }
        }

        public SetReceiverExperienceViewModel ReceiverExperienceViewModel
        {
            get { return GetViewModel<SetReceiverExperienceViewModel>("ReceiverExperience"); }
            set { SetViewModel("ReceiverExperience", value); }
        }

        public SpecifyAuthMethodsViewModel AuthMethods
        {
            get { return GetViewModel<SpecifyAuthMethodsViewModel>("AuthMethods"); }
            set { SetViewModel("AuthMethods", value); }
        }
    }
}
