using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example page 1 class.
    /// </summary>
    public partial class ExamplePage1 : WizardPageBase
    {
        /// <summary>
        /// The ID of the page constant.
        /// </summary>
        public const string PageId = "ExamplePage1";

        /// <summary>
        /// Initializes a new instance of the ExamplePage1 class.
        /// </summary>
        public ExamplePage1()
            : base(PageId)
        {
            // Must run before the view-model constructor assigns DataContext, which chains here
            // first.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the ExamplePage1 class with the specified view model.
        /// </summary>
        /// <param name="viewModel">The view model to use.</param>
        public ExamplePage1(ExamplePage1ViewModel viewModel)
            : this()
        {
            // Binds the page to its view model; SomeData is shown through this context.
            DataContext = viewModel;
        }
    }
}
