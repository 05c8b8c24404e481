using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    /// <summary>
    /// Interaction logic for PreImportReviewPage.xaml
    /// </summary>
    public partial class PreImportReviewPage : WizardPageBase
    {
        /// <summary>
        /// Default page id of the page
        /// </summary>
        public const string PageId = "PreImportReviewPage";

        /// <summary>
        /// Initializes a new instance of the PreImportReviewPage with a default page id
        /// </summary>
        public PreImportReviewPage()
            : base(PageId)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the PreImportReviewPage with a default page id and a view model reference
        /// </summary>
        /// <param name="viewModel"></param>
        public PreImportReviewPage(PreImportReviewViewModel viewModel)
            : this()
        {
            // The view model receives this page's dispatcher before it becomes the DataContext, so
            // it already holds it when bindings first read from it. A null viewModel throws
            // NullReferenceException here.
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }
    }
}
