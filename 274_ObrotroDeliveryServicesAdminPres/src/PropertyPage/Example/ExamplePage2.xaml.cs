using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example page 2 class.
    /// </summary>
    public partial class ExamplePage2 : WizardPageBase
    {
        /// <summary>
        /// The ID of the page constant.
        /// </summary>
        public const string PageId = "ExamplePage2";

        /// <summary>
        /// Initializes a new instance of the ExamplePage2 class.
        /// </summary>
        public ExamplePage2()
            : base(PageId)
        {
            // Must run before the view-model constructor assigns DataContext, which chains here
            // first.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the ExamplePage2 class with the specified view model.
        /// </summary>
        /// <param name="viewModel">The view model to use.</param>
        public ExamplePage2(ExamplePage2ViewModel viewModel)
            : this()
        {
            // Binds the checkbox on this page to SomeBool.
            DataContext = viewModel;
        }
    }
}
