/*
 * Code-behind for the expandable message box. After the XAML is loaded it switches the expander
 * caption between show and hide details and resizes the hosting window to match.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    public partial class ExpandableMessageBox : MMCExpandableMessageBoxDialog
    {
        public ExpandableMessageBox()
        {
            InitializeComponent();
            InitializeViewModel();
        }

        // xaml method
        private void Expander_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            // Grows or shrinks the host window by the detail content's current ActualHeight,
            // truncated to whole pixels. When the view model has no View, only the caption
            // changes.
            Expander expander = sender as Expander;
            if (expander != null)
            {
                if (expander.IsExpanded)
                {
                    ExpanderCaption.Text = Properties.Resources.ProgressMessageBox_HideDetails;

                    if (ViewModel.View != null)
                    {
                        ViewModel.View.Window.Height += (int) ExpanderContent.ActualHeight;
                    }
                }
                else
                {
                    ExpanderCaption.Text = Properties.Resources.ProgressMessageBox_ShowDetails;

                    if (ViewModel.View != null)
                    {
                        ViewModel.View.Window.Height -= (int)ExpanderContent.ActualHeight;
                    }
                }
            }
        }
    }
}
