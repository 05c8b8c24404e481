using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example page 3 class.
    /// </summary>
    public partial class ExamplePage3 : WizardPageBase
    {
        /// <summary>
        /// The ID of the page constant.
        /// </summary>
        public const string PageId = "ExamplePage3";

        /// <summary>
        /// Initializes a new instance of the ExamplePage3 class.
        /// </summary>
        public ExamplePage3()
            : base(PageId)
        {
            // Must run before the view-model constructor assigns DataContext, which chains here
            // first.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the ExamplePage3 class with the specified view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ExamplePage3(ExamplePage3ViewModel viewModel)
            : this()
        {
            // Binds the text box on this page to SomeText.
            DataContext = viewModel;
        }
    }
}
