/*
 * Pairs an OK/Cancel dialog with a view model that holds one editable keywords string. The caller
 * seeds the string through InitializeDialog, shows the dialog, and on OK reads FilterKeywords
 * back; the view model itself persists nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;


namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    /// <summary>
    /// Interaction logic for FilterKeywordsDialog.xaml
    /// </summary>
    public partial class FilterKeywordsDialog : MMCOkCancelDialog<FilterKeywordsDialogViewModel>
    {
        public FilterKeywordsDialog()
        {
            InitializeComponent();
            this.InitializeViewModel();
        }
    }

    public class FilterKeywordsDialogViewModel : DialogViewModelBase
    {
        private string filterKeywords;
        public FilterKeywordsDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
        }

        public string FilterKeywords
        {
            get
            {
                return this.filterKeywords;
            }
            set
            {
                // Raises change notification only when the text really changes, so assigning the
                // same string again does not refresh bindings.
                if (this.filterKeywords != value)
                {
                    this.filterKeywords = value;
                    this.InvokePropertyChanged("FilterKeywords");
                }
            }
        }

        /// <summary>
        /// Seeds the edit box with the caller's current value; going through the property setter
        /// notifies any bound control.
        /// </summary>
        public void InitializeDialog(string filterKeywords)
        {
            this.FilterKeywords = filterKeywords;
        }

        protected override void SaveChangesInternal()
        {
            //saved in FilterKeywordsPropertyGridEditorControl if user clicks ok
        }
    }
}
