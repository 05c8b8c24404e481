/*
 * Builds the root view model for a gateway-import wizard from a NetScaler configuration document
 * narrowed to one gateway. The constructor clones the document and keeps only the gateway at the
 * given index. It then creates the three page view models in a fixed order: the
 * authentication-type page gets the filtered copy, the STA resolver page is built from the
 * auth-type view model, and the review page is built from the resolver. Each page depends on the
 * one before it, so that order must be kept.
 */
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Commands;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.Stores.ImportGatewayConfig
{
    class ImportGatewayConfigViewModel : WizardViewModelBase
    {
        public ImportGatewayConfigViewModel(NetScalerConfigurationDocument netDoc, int gatewayIndex)
            : base()
        {
            // The filtering runs before any page view model exists. An index outside the gateway
            // list fails inside ProcessDocument, so no page is ever created.
            NetScalerConfigurationDocument filteredDoc = ProcessDocument(netDoc, gatewayIndex);
            AuthTypeVM = new AuthTypeSelectionViewModel(filteredDoc);
            StaResolverVM = new STAResolverViewModel(AuthTypeVM);
            PreImportReviewVM = new PreImportReviewViewModel(StaResolverVM);
        }
        
        /// <summary>
        /// Each child view model is stored in the base class under a string key, and the key must
        /// match the property name. The setters are private, so only the constructor assigns them.
        /// </summary>
        public AuthTypeSelectionViewModel AuthTypeVM
        {
            get { return GetViewModel<AuthTypeSelectionViewModel>("AuthTypeVM"); }
            private set { SetViewModel("AuthTypeVM", value); }
        }

        public STAResolverViewModel StaResolverVM
        {
            get { return GetViewModel<STAResolverViewModel>("StaResolverVM"); }
            private set { SetViewModel("StaResolverVM", value); }
        }

        public PreImportReviewViewModel PreImportReviewVM
        {
            get { return GetViewModel<PreImportReviewViewModel>("PreImportReviewVM"); }
            private set { SetViewModel("PreImportReviewVM", value); }
        }

        private NetScalerConfigurationDocument ProcessDocument(NetScalerConfigurationDocument netDoc, int gatewayIndex)
        {
            // Accomplishes Gateway filtering via a clone, avoiding all behaviors possible from setting GatewayIndex directly
            NetScalerConfigurationDocument netDocClone = netDoc.Clone();

            // Gateways on the clone is replaced by a one-element array taken from the source
            // document's list. For example, index 2 of five gateways keeps only the third one. The
            // auth-type page reads that gateway with First().
            netDocClone.Document.Gateways = new[] {netDoc.Document.Gateways[gatewayIndex]};

            return netDocClone;
        }
    }
}
