/*
 * Provides a button that edits a list of zone names in a modal dialog. Clicking it loads ZoneNames
 * into a FarmZonesDialogViewModel and shows the dialog, and on OK it replaces ZoneNames with the
 * dialog's zones.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public class FarmZonesPropertyGridEditorControl : Button
    {
        public static readonly DependencyProperty ZoneNamesProperty;

        static FarmZonesPropertyGridEditorControl()
        {
            ZoneNamesProperty = DependencyProperty.Register(
                "ZoneNames", typeof(IList<string>), typeof(FarmZonesPropertyGridEditorControl), new UIPropertyMetadata(null));

            // Points the default style key at this type, so WPF looks up a style for this control
            // rather than the one for Button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FarmZonesPropertyGridEditorControl), new FrameworkPropertyMetadata(typeof(FarmZonesPropertyGridEditorControl)));
        }

        public FarmZonesPropertyGridEditorControl()
        {
            Click += OnClickHandler;
        }

        public IList<string> ZoneNames
        {
            get { return (IList<string>)GetValue(ZoneNamesProperty); }
            set { SetValue(ZoneNamesProperty, value); }
        }

        private void OnClickHandler(object sender, RoutedEventArgs e)
        {
            using (var dialog = new MMCDialogHost<FarmZonesListDialog, FarmZonesDialogViewModel>())
            {
                dialog.ViewModel.Description = Properties.Resources.FarmZonesDialog_Description;
                dialog.ViewModel.WindowTitle = Properties.Resources.FarmZonesDialog_WindowTitle;
                dialog.ViewModel.InitializeDialog(ZoneNames);

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Assigns a fresh list rather than editing the old one, so the dependency
                    // property sees a new value and a two-way binding pushes it to the source. On
                    // any other dialog result the list is left as it was.
                    ZoneNames = new List<string>(dialog.ViewModel.Zones);
                }
            }
        }
    }
}
