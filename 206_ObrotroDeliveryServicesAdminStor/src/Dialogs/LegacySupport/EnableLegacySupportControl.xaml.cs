/*
 * Code-behind for the OK/Cancel dialog over EnableLegacySupportDialogViewModel. The constructor
 * only loads its XAML and then calls the base class's InitializeViewModel, so all of the dialog's
 * behaviour lives in the view model.
 */
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.LegacySupport
{
    /// <summary>
    /// Interaction logic for EnableLegacySupportControl.xaml
    /// </summary>
    public partial class EnableLegacySupportControl : MMCOkCancelDialog<EnableLegacySupportDialogViewModel>
    {
        public EnableLegacySupportControl()
        {
            InitializeComponent();
            
            InitializeViewModel();
        }
    }
}
