/*
 * Code-behind for the remote-access wizard page. Construction loads the XAML under the base
 * class's page identifier. The overload that takes a view model then hands it this page's
 * Dispatcher and binds it as the DataContext, so the XAML reads its values from that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Microsoft.Practices.Composite.Events;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for WizardPageRemoteAccess.xaml
    /// </summary>
    public partial class WizardPageRemoteAccess
    {
        /// <summary>
        /// Public so other code can refer to this page by the same identifier that is given to the
        /// base constructor.
        /// </summary>
        public const string PageId = "WizardPageRemoteAccessId";

        #region constructors

        /// <summary>
        /// Initializes a new instance of the WizardPageRemoteAccess class.
        /// </summary>
        public WizardPageRemoteAccess()
            : base(PageId)
        {
            InitializeComponent();
        }

        public WizardPageRemoteAccess(WizardPageRemoteAccessViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
        #endregion
    }
}
