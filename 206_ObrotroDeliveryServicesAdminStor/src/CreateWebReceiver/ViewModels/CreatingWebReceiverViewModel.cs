/*
 * Creates a web receiver site on a background thread when the creating page is shown, using values
 * gathered by the service location, site URL, receiver experience and authentication method pages
 * of the CreateWebReceiverViewModel. CreateSite builds a CreateSiteInfo, asks the web receivers
 * business layer to create the site, and reads back its summary as CreatedObject. It then applies
 * the experience and, for non-anonymous stores, the authentication settings, and links the summary
 * to the store. Success ends in RaiseCompleted, and any exception ends in RaiseError with the
 * message copied onto the shared error page model.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SetReceiverExperience;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

using Microsoft.Practices.Unity;


namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels
{
    public class CreatingWebReceiverViewModel : CreatingViewModel
    {
        private readonly StoreSiteSummary storeSummary;
        private readonly Admin.Presentation.Model.ServiceLocationViewModel serviceLocationViewModel;
        private readonly SiteUrlViewModel siteUrlViewModel;
        private readonly SetReceiverExperienceViewModel setReceiverExperienceViewModel;
        private readonly Pages.WebReceivers.SpecifyAuthMethods.SpecifyAuthMethodsViewModel specifyAuthMethodsViewModel;
        private readonly ErrorViewModel errorViewModel;
        private bool created;

        /// <summary>
        /// Resolves both business layers from the IoC container; WebReceiversBL can still be
        /// replaced afterwards through its setter or Unity's Dependency attribute.
        /// </summary>
        public CreatingWebReceiverViewModel()
        {
            ProgressText = Resources.WizardProgressText;
            
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();
            StoresBL = IoC.Resolve<IStoresBL>();
        }

        public CreatingWebReceiverViewModel(CreateWebReceiverViewModel viewModel, StoreSiteSummary storeSiteSummary)
            : this()
        {
            // Both arguments are required; the exception carries no parameter name, so either null
            // gives the same error.
            if (storeSiteSummary == null || viewModel == null)
            {
                throw new ArgumentNullException();
            }
            // Page models are captured by reference here, so values the user edits on those pages
            // are read when CreateSite runs, not at construction.
            storeSummary = storeSiteSummary;
            serviceLocationViewModel = viewModel.ServiceLocation;
            siteUrlViewModel = viewModel.SiteUrl;
            setReceiverExperienceViewModel = viewModel.ReceiverExperienceViewModel;
            specifyAuthMethodsViewModel = viewModel.AuthMethods;
            errorViewModel = viewModel.Error;
        }

        [Unity.Dependency]
        public IWebReceiversBL WebReceiversBL { get; set; }

        public IStoresBL StoresBL
        {
            get; set;
        }

        public virtual WebReceiverSiteSummary WebReceiverSiteSummary
        {
            // Null until CreateSite has stored the summary; the cast expects CreatedObject to be a
            // WebReceiverSiteSummary.
            get { return (WebReceiverSiteSummary)CreatedObject; }
        }

        public override void OnShow()
        {
            // Creation runs on a separate, named thread so OnShow returns at once; completion and
            // failure are signalled only through RaiseCompleted and RaiseError from that thread.
            ThreadStart threadStart = CreateSite;
            var thread = new Thread(threadStart) { Name = "Create WebReceiver Site" };

            thread.Start();
        }

        protected void CreateSite()
        {
            Logger.TraceInfo("Creating receiver site");

            try
            {
                CreateSiteInfo createSiteInfoModel = GetCreateSiteInfoModel();
                WebReceiversBL.CreateSite(createSiteInfoModel);

                // Set as soon as the business layer returns, before the follow-up steps below,
                // which can still fail and raise an error.
                created = true;

                CreatedObject = WebReceiversBL.GetSummary(createSiteInfoModel.IISSiteDetails);
                Logger.TraceInfo("CreateSite: Web Receiver site created with [FriendlyName: {0}] [ServiceID: {1}]", WebReceiverSiteSummary.IISSiteDetails.FriendlyName, WebReceiverSiteSummary.ServiceId);
                // These steps need the created site's summary, so they follow GetSummary; the
                // authentication methods are saved only when the store is not anonymous.
                setReceiverExperienceViewModel.SaveChanges(WebReceiverSiteSummary);
                if (!storeSummary.IsAnonymous)
                {
                    specifyAuthMethodsViewModel.SaveChanges(WebReceiverSiteSummary);
                }
                // The new summary is added to the store's own list, and a receiver created as the
                // default site also replaces the controller's DefaultIisSiteUrl.
                storeSummary.WebReceiverSummaries.Add(WebReceiverSiteSummary);
                if (createSiteInfoModel.IsWebReceiverDefaultSite)
                {
                    Controllers.StoresController.DefaultIisSiteUrl = WebReceiverSiteSummary.Url;
                }
                RaiseCompleted();
            }
            catch (DeliveryServicesAdminException e)
            {
                // Product exceptions show their own message on the error page; the catch below
                // gives every other exception the generic resource text instead.
                Logger.LogException(e, Resources.CreatingSiteViewModel_CreateSite_An_error_occurred);

                errorViewModel.ErrorDescription = e.Message;
                RaiseError(new WizardErrorEventArgs(e.Message));
            }
            catch (Exception e)
            {
                string errorMessage = Resources.CreatingSiteViewModel_CreateSite_An_error_occurred;
                // Critical generic error
                Logger.LogException(e, errorMessage);
                errorViewModel.ErrorDescription = errorMessage;
                RaiseError(new WizardErrorEventArgs(errorMessage));
            }
        }

        private CreateSiteInfo GetCreateSiteInfoModel()
        {
            var utilitiesBL = IoC.Resolve<IUtilitiesBL>();

            string hostBaseUrl;
            long portOffset;

            utilitiesBL.GetBaseHostUri(out hostBaseUrl, out portOffset);

            Logger.TraceInfo("GetCreateSiteInfoModel: [ReceiverServiceName: {0}] [ReceiverVirtualPath: {1}]",
                siteUrlViewModel.ReceiverServiceName,
                siteUrlViewModel.SuggestedReceiverVirtualPath);

            // The site URL page's suggested name and path are written into the shared service
            // location model before GetIISDetails is called below when the site info is built.
            serviceLocationViewModel.FriendlyName = siteUrlViewModel.ReceiverServiceName;
            serviceLocationViewModel.VirtualFolder = siteUrlViewModel.SuggestedReceiverVirtualPath;

            //Create the CreateWebReceiversite info object that we use to create the web receiver.
            var createWebReceiverSiteInfo = new CreateSiteInfo(hostBaseUrl, serviceLocationViewModel.SelectedIISSite)
            {
                IISSiteDetails = serviceLocationViewModel.GetIISDetails(),
                StoreUrl = storeSummary.Url,
                IsWebReceiverDefaultSite = siteUrlViewModel.IsWebReceiverDefaultSite
            };

            Logger.TraceInfo("Creating receiver site with following details:");
            // Logs the final creation details, including UseHttps as computed by CreateSiteInfo,
            // so a failed creation can be traced.
            Logger.TraceInfo("[StoreFriendlyName: {0}] [SiteId: {1}] [ReceiverFriendlyName: {2}] [ReceiverVirtualPath: {3}] [UseHttps: {4}] [SiteUrl: {5}] [IsDefaultSite: {6}]",
                siteUrlViewModel.storeFriendlyName,
                createWebReceiverSiteInfo.IISSiteDetails.Id,
                createWebReceiverSiteInfo.IISSiteDetails.FriendlyName,
                createWebReceiverSiteInfo.IISSiteDetails.VirtualPath,
                createWebReceiverSiteInfo.UseHttps,
                createWebReceiverSiteInfo.StoreUrl,
                createWebReceiverSiteInfo.IsWebReceiverDefaultSite);

            return createWebReceiverSiteInfo;
        }
    }
}
