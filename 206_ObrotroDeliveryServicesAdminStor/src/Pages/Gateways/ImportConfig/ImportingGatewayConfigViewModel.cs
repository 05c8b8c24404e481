/*
 * Runs the actual gateway import as the wizard's progress page. OnShow starts a dedicated thread
 * that reads the options collected on the pre-import review page from the overall wizard view
 * model and passes them to the roaming business layer. It then raises Completed on success, or
 * Error with a generic message on any failure.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview;
using Obrotro.DeliveryServices.Admin.Stores.ImportGatewayConfig;
using Gateway = Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.Gateway;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    class ImportingGatewayConfigViewModel : CreatingViewModel
    {
        private readonly ImportGatewayConfigViewModel overallViewModel;

        public ImportingGatewayConfigViewModel()
        {
            ProgressText = Resources.GatewayImportConfig_WizardPageCreating_ProgressText;
            RoamingBL = IoC.Resolve<IRoamingBL>();
            CreateText = Resources.GatewayImportConfig_STAResolver_Create_Button_Text;
        }

        /// <summary>
        /// Only this constructor sets overallViewModel, which ImportConfiguration reads for the
        /// pre-import review settings.
        /// </summary>
        public ImportingGatewayConfigViewModel(ImportGatewayConfigViewModel viewModel) : this()
        {
            overallViewModel = viewModel;
        }

        public IRoamingBL RoamingBL { get; set; }

        public override void OnShow()
        {
            // Thread creation can be expensive
            ThreadStart threadStart = new ThreadStart(ImportConfiguration);

            // Create thread for polling so that UI is not blocked
            Thread pollingThread = new Thread(threadStart)
            {
                Name = "Import Configuration"
            };
            // ImportConfiguration, including its RaiseCompleted and RaiseError calls, runs on this
            // new thread rather than on the UI thread.
            pollingThread.Start();
        }

        protected void ImportConfiguration()
        {
            try
            {
                Logger.TraceInfo("Inside ImportingGatewayConfigViewModel ImportConfiguration");
                PreImportReviewViewModel preImportReviewVM = overallViewModel.PreImportReviewVM;
                var document = preImportReviewVM.ImportDocument;

                // The callback URL comes from the first gateway in the document. First throws on
                // an empty gateway list, and the catch below reports that like any other failure.
                var validationError = RoamingBL.ImportNetScalerConfiguration(
                    document, 
                    preImportReviewVM.IgnoreStaErrors, 
                    preImportReviewVM.SelectedGatewayToOverwrite, 
                    preImportReviewVM.IsCreateNewGateway,
                    document.Document.Gateways.First().CallbackUrl);

                if (validationError != null) 
                {
                    // Any non-null validation result is turned into an exception so that it takes
                    // the same logging and error-reporting path as other failures.
                    throw new Exception();
                }

                Logger.TraceInfo(Resources.GatewayImport_Import_Success_Message);
                RaiseCompleted();
            }
            catch (System.Exception ex)
            {
                string errorString = Resources.GatewayImport_Generic_Error_Message;
                Logger.LogException(ex, errorString);
                RaiseError(new WizardErrorEventArgs(errorString));
            }
        }
    }
}
