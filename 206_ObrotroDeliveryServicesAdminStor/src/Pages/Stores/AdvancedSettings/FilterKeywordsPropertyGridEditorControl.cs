/*
 * A property-grid button that opens the keywords dialog when clicked. Its FilterKeywords
 * dependency property is the binding target set up by the editor. The click handler seeds the
 * dialog with the current value and writes the dialog's text back only on OK, and the two-way
 * binding then pushes it into the grid item. Title and description are picked once in the
 * constructor from the bound property's name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    public class FilterKeywordsPropertyGridEditorControl : Button
    {
        public static readonly DependencyProperty FilterKeywordsProperty;
        /// <summary>
        /// Both texts stay empty unless the property is one of the two names checked in the
        /// constructor.
        /// </summary>
        private readonly string dialogDescription = string.Empty;

        private readonly string dialogTitle = string.Empty;

        public FilterKeywordsPropertyGridEditorControl(PropertyItem propertyItem)
        {
            // Exact, case-sensitive name match; any other property gets a dialog with an empty
            // title and description.
            if ("FilterKeywordsInclude".Equals(propertyItem.PropertyDescriptor.Name))
            {
                this.dialogTitle = global::Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.AdvancedSettings_FilterKeywordsIncludeDialog_Title;
                this.dialogDescription = global::Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.AdvancedSettings_FilterKeywordsIncludeDialog_Description;
            }
            else if ("FilterKeywordsExclude".Equals(propertyItem.PropertyDescriptor.Name))
            {
                this.dialogTitle = global::Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.AdvancedSettings_FilterKeywordsExcludeDialog_Title;
                this.dialogDescription = global::Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.AdvancedSettings_FilterKeywordsExcludeDialog_Description;
            }
            this.Click += this.OnClickHandler;
        }

        public string FilterKeywords
        {
            get
            {
                return (string)this.GetValue(FilterKeywordsProperty);
            }
            set
            {
                this.SetValue(FilterKeywordsProperty, value);
            }
        }

        static FilterKeywordsPropertyGridEditorControl()
        {
            // Registered with a null default, so until the binding supplies a value the dialog
            // opens with no text. The DefaultStyleKey override makes WPF look for a style keyed to
            // this type instead of Button's.
            FilterKeywordsProperty = DependencyProperty.Register("FilterKeywords", typeof(string), typeof(FilterKeywordsPropertyGridEditorControl), new UIPropertyMetadata(null));

            // Modify the default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterKeywordsPropertyGridEditorControl), new FrameworkPropertyMetadata(typeof(FilterKeywordsPropertyGridEditorControl)));
        }

        private void OnClickHandler(object sender, RoutedEventArgs e)
        {
            // The host is disposed when the block ends, whether the user confirms or cancels.
            using (var dialog = new MMCDialogHost<FilterKeywordsDialog, FilterKeywordsDialogViewModel>())
            {
                dialog.ViewModel.WindowTitle = this.dialogTitle;
                dialog.ViewModel.Description = this.dialogDescription;
                dialog.ViewModel.InitializeDialog(this.FilterKeywords);
                // Cancel, or any result other than OK, leaves FilterKeywords and so the bound grid
                // value unchanged.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.FilterKeywords = dialog.ViewModel.FilterKeywords;
                }
            }
        }
    }
}
