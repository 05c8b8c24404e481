/*
 * A property-grid button whose FilterTypes string is bound to the grid item; clicking it opens the
 * filter types dialog. The stored value holds a single filter name. The handler turns it into
 * three check-box flags for the dialog and, on OK, folds the flags back into one name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    public class FilterTypesPropertyGridEditorControl : Button
    {
        public static readonly DependencyProperty FilterTypesProperty;
        public FilterTypesPropertyGridEditorControl()
        {
            this.Click += this.OnClickHandler;
        }

        public string FilterTypes
        {
            get
            {
                return (string)this.GetValue(FilterTypesProperty);
            }
            set
            {
                this.SetValue(FilterTypesProperty, value);
            }
        }

        static FilterTypesPropertyGridEditorControl()
        {
            FilterTypesProperty = DependencyProperty.Register("FilterTypes", typeof(string), typeof(FilterTypesPropertyGridEditorControl), new UIPropertyMetadata(null));
            // Modify the default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterTypesPropertyGridEditorControl), new FrameworkPropertyMetadata(typeof(FilterTypesPropertyGridEditorControl)));
        }

        private void OnClickHandler(object sender, RoutedEventArgs e)
        {
            using (var dialog = new MMCDialogHost<FilterTypesDialog, FilterTypesDialogViewModel>())
            {
                // Each flag is true only if the stored string equals that filter name, ignoring
                // case; a null or unmatched value opens the dialog with all three cleared.
                dialog.ViewModel.InitializeDialog(
                    FilterItemsCollection.ApplicationsFilterName.Equals(this.FilterTypes, StringComparison.CurrentCultureIgnoreCase), 
                    FilterItemsCollection.DesktopsFilterName.Equals(this.FilterTypes, StringComparison.CurrentCultureIgnoreCase), 
                    FilterItemsCollection.DocumentsFilterName.Equals(this.FilterTypes, StringComparison.CurrentCultureIgnoreCase));
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Reset first so that clearing every box stores null. Each later check only
                    // fills an empty value, so the order of precedence is applications, desktops,
                    // documents: with desktops and documents both ticked, the desktops name is
                    // stored.
                    this.FilterTypes = null;
                    if(dialog.ViewModel.IncludeApplications)
                        this.FilterTypes = FilterItemsCollection.ApplicationsFilterName;
                    if (dialog.ViewModel.IncludeDesktops && string.IsNullOrEmpty(this.FilterTypes))
                        this.FilterTypes = FilterItemsCollection.DesktopsFilterName;
                    if (dialog.ViewModel.IncludeDocuments && string.IsNullOrEmpty(this.FilterTypes))
                        this.FilterTypes = FilterItemsCollection.DocumentsFilterName;
                }
            }
        }
    }
}
