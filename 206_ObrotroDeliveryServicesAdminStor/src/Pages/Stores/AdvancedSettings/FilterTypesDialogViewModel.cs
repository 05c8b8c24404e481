/*
 * Holds three include flags for the filter types dialog: applications, desktops and documents. The
 * caller sets them with InitializeDialog, shows the dialog, and after OK reads them back to build
 * the stored value; SaveChangesInternal saves nothing itself. Each flag raises change notification
 * only when its value actually changes, so re-assigning the same value is silent.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    public class FilterTypesDialogViewModel : DialogViewModelBase
    {
        private bool includeApplications;
        private bool includeDesktops;
        private bool includeDocuments;
        public FilterTypesDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.FilterTypes = new List<string>();
        }

        public List<string> FilterTypes { get; set; }

        public bool IncludeApplications
        {
            get
            {
                return this.includeApplications;
            }
            set
            {
                if (this.includeApplications != value)
                {
                    this.includeApplications = value;
                    this.InvokePropertyChanged("IncludeApplications");
                }
            }
        }

        public bool IncludeDesktops
        {
            get
            {
                return this.includeDesktops;
            }
            set
            {
                if (this.includeDesktops != value)
                {
                    this.includeDesktops = value;
                    this.InvokePropertyChanged("IncludeDesktops");
                }
            }
        }

        public bool IncludeDocuments
        {
            get
            {
                return this.includeDocuments;
            }
            set
            {
                if (this.includeDocuments != value)
                {
                    this.includeDocuments = value;
                    this.InvokePropertyChanged("IncludeDocuments");
                }
            }
        }

        /// <summary>
        /// Assigns through the setters so bound check boxes update. The three flags are independent
        /// here, although the editor control only ever passes at most one of them as true.
        /// </summary>
        public void InitializeDialog(bool includeApplications, bool includeDesktops, bool includeDocuments)
        {
            this.IncludeApplications = includeApplications;
            this.IncludeDesktops = includeDesktops;
            this.IncludeDocuments = includeDocuments;
        }

        protected override void SaveChangesInternal()
        {
            //saved in FilterTypesPropertyGridEditorControl if user clicks ok
        }
    }
}
