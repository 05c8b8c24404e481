using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example treeview page class.
    /// </summary>
    public partial class ExampleTreeviewPage : WizardPageBase
    {
        /// <summary>
        /// The ID of the page constant.
        /// </summary>
        public const string PageId = "ExampleTreeviewPage";

        /// <summary>
        /// Initializes a new instance of the ExampleTreeviewPage class.
        /// </summary>
        public ExampleTreeviewPage()
            : base(PageId)
        {
            // Must run before DataContext is set by the other constructor, which chains here
            // first.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the ExampleTreeviewPage class with the specified view model.
        /// </summary>
        /// <param name="viewModel">The view model to use.</param>
        public ExampleTreeviewPage(ExampleTreeviewPageViewModel viewModel)
            : this()
        {
            // The page binds everything through this view model; the parameterless constructor
            // leaves DataContext to be inherited or set later.
            DataContext = viewModel;
        }
    }
}
