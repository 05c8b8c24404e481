namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers
{
    using System;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
    using Obrotro.StoreFront.Model.ReceiverForWeb;

    /// <summary>
    /// This is a base class for WebReceiver pages that will contain a particular WebReceiver's model
    /// and summary
    /// </summary>
    public abstract class WebReceiverPageViewModelBase : WizardPageViewModelBase
    {
        protected WebReceiverPageViewModelBase()
        {
            // The business layer is resolved once, when the page is built, so every derived page
            // shares the instance the container returns.
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();
        }

        /// <summary>
        /// This is the WebReceiver model for the pages.
        /// </summary>
        public WebReceiverService WebReceiverModel { get; private set; }

        /// <summary>
        /// This is the WebReceiver summary for the page.
        /// </summary>
        public WebReceiverSiteSummary WebReceiverSiteSummary { get; private set; }

        /// <summary>
        /// this is the object that communication communication with PowerShells and native modules
        /// </summary>
        public IWebReceiversBL WebReceiversBL { get; private set; }

        /// <summary>
        /// Update the WebReceiver Site summary for this page.
        /// </summary>
        /// <param name="summary">Summary to set.</param>
        public void SetWebReceiver(WebReceiverSiteSummary summary)
        {
            // When a dispatcher is set, the summary is applied on its thread, so property change
            // notifications raised by OnSetWebReceiver reach the bound controls on the UI thread.
            // Invoke blocks the caller until that finishes.
            if (null != this.Dispatcher)
            {
                this.Dispatcher.Invoke((Action)(() => this.SetWebReceiverImpl(summary)));
            }
            else
            {
                // Without a dispatcher, for example before a page has attached one, the update
                // runs on the calling thread.
                this.SetWebReceiverImpl(summary);
            }
        }

        /// <summary>
        /// Update the WebReceiver model for this page.
        /// </summary>
        /// <param name="service">the model to set to</param>
        public void SetWebReceiverModel(WebReceiverService service)
        {
            WebReceiverModel = service;

            // Unlike SetWebReceiver, this is not marshalled to the dispatcher; the hook runs on
            // the caller's thread.
            this.OnSetWebReceiverModel();
        }

        private void SetWebReceiverImpl(WebReceiverSiteSummary summary)
        {
            // The summary is stored before the hook runs, because overrides read
            // WebReceiverSiteSummary.
            WebReceiverSiteSummary = summary;
            this.OnSetWebReceiver();
        }

        /// <summary>
        /// Implementation of SetWebReceiver called after the site summary is updated.
        /// </summary>
        protected virtual void OnSetWebReceiver()
        {
        }

        /// <summary>
        /// Implementation to set the model for a webreceiver page
        /// </summary>
        protected virtual void OnSetWebReceiverModel()
        {
        }

        public override void OnShow()
        {
            
        }
    }
}
