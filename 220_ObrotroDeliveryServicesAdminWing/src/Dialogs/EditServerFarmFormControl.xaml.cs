/*
 * Code-behind for the farm edit form, which loads its XAML, initializes its view model and then
 * hands it this control's UI-thread Dispatcher.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    /// <summary>
    /// Interaction logic for EditServerFarmFormControl.xaml
    /// </summary>
    public partial class EditServerFarmFormControl
    {
        public EditServerFarmFormControl()
        {
            InitializeComponent();
            InitializeViewModel();

            ViewModel.Dispatcher = Dispatcher;
        }
    }
}
