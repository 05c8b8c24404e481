/*
 * Code-behind for the password-options dialog. It builds the XAML components first and then calls
 * InitializeViewModel from the MMCOkCancelDialog base, so the view model is set up after the
 * controls exist.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.AGPasswordOptions
{
    /// <summary>
    /// Interaction logic for AGPasswordOptionsFormControl.xaml
    /// </summary>
    public partial class AGPasswordOptionsFormControl : MMCOkCancelDialog<AGPasswordOptionsViewModel>
    {
        public AGPasswordOptionsFormControl()
        {
            this.InitializeComponent();
            InitializeViewModel();
        }
    }
}
