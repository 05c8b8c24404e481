/*
 * View model for the domains dialog. It keeps the domain list (Items) and the default-domain
 * choices (DefaultDomainChoices) in the same order. It also holds a two-way restriction choice
 * ("any domain" or "specific domains"), the default domain and a show-domain-field flag.
 * SetExplicitCommonModel copies the model into these properties, and the add, edit and remove
 * commands change them in place. ValidateInternal rejects a specific-domain restriction with an
 * empty list. SaveChangesInternal writes the values back into the same model object; when the
 * restriction is "any domain", it saves an empty list instead. Changing the restriction also
 * updates Enabled.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obrotro.Console.CommonControls;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    /// <summary>
    /// This is the ViewModel for the DomainsControl
    /// </summary>
    public class DomainsFormViewModel : ExplicitCommonViewModelBase, IAddEditRemoveListViewModel<string>
    {
        private readonly ObservableCollection<string> items = new ObservableCollection<string>();
        private string selectedItem;
        /// <summary>
        /// The two resource labels also act as the values of the restriction choice; the selected
        /// choice is identified by string equality with them.
        /// </summary>
        private readonly string anyDomain;
        private readonly string restrictedDomain;
        private readonly ObservableCollection<string> domainRestrictionValues = new ObservableCollection<string>();
        private string selectedDomainRestrictionValue;
        private string defaultDomain;
        private bool enabled;
        private bool showDomainField;
        public DomainsFormViewModel(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider)
            : base(explicitBL, messageBoxProvider)
        {
            this.anyDomain = Resources.DomainsForm_AnyDomainChoice_Label;
            this.restrictedDomain = Resources.DomainsForm_SpecificDomainChoice_Label;
            // True until a model is loaded.
            this.showDomainField = true;
            // Each command gets this instance so it can cast back to DomainsFormViewModel and
            // change both lists.
            this.AddDomain = new AddDomainCommand(this);
            this.RemoveDomain = new RemoveDomainCommand(this);
            this.EditDomain = new EditDomainCommand(this);
        }
        /// <summary>
        /// Clears both lists and fills them from the model; the restriction list gets "any domain"
        /// first and "specific domains" second.
        /// </summary>
        public override void SetExplicitCommonModel(ExplicitCommonModel explicitCommonModel)
        {
            this.DataModel = explicitCommonModel;
            this.Items.Clear();
            this.DefaultDomainChoices.Clear();
            this.DomainRestrictionValues.Add(this.anyDomain);
            this.DomainRestrictionValues.Add(this.restrictedDomain);
            foreach (string domain in DataModel.Domains)
            {
                this.Items.Add(domain);
                this.DefaultDomainChoices.Add(domain);
            }
            this.DefaultDomain = DataModel.DefaultDomain;
            // For example, a model with two domains selects the specific-domain choice and one
            // with none selects "any domain"; the setter also updates Enabled to match.
            this.SelectedDomainRestriction = (DataModel.Domains.Count > 0) ? restrictedDomain : anyDomain;
            this.ShowDomainField = DataModel.ShowDomainField;
        }

        /// <summary>
        /// Writes into the model object given to SetExplicitCommonModel, which the ManageDomains
        /// action later reads from the BL.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // The list is cleared in both branches, so an unrestricted save leaves it empty.
            DataModel.Domains.Clear();

            if (this.DomainsRestricted)
            {
                DataModel.Domains.AddRange(this.Items);
                DataModel.DefaultDomain = this.DefaultDomain;
                DataModel.ShowDomainField = this.ShowDomainField;
            }
            else
            {
                // When unrestricted, the default is set to an empty string and the domain field is
                // hidden, whatever the user chose.
                DataModel.DefaultDomain = string.Empty;
                DataModel.ShowDomainField = false;
            }
        }
        
        protected override void ValidateInternal()
        {
            // Each validation starts as valid; InvalidReason is set only when validation fails.
            this.IsValid = true;

            // For example, choosing specific domains with zero entries fails validation.
            if (this.DomainsRestricted && this.Items.Count == 0)
            {
                this.IsValid = false;
                this.InvalidReason = Resources.DomainsForm_Enter_A_Valid_Domain;
            }
        }

        /// <summary>
        /// Is this viewmodel set to restrict it's domains
        /// </summary>
        public bool DomainsRestricted
        {
            // True only when the selected choice equals the specific-domain label.
            get { return this.SelectedDomainRestriction == this.restrictedDomain; }
        }

        /// <summary>
        /// Gets or sets the selected domain.
        /// </summary>            
        public string SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // Raises the change notice only when the value actually changes.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    InvokePropertyChanged("SelectedItem");
                }
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                // False for both null and an empty string.
                return !string.IsNullOrEmpty(this.SelectedItem);
            }
        }
        
        /// <summary>
        /// Kept in the same order as Items so one index points to the same domain in both.
        /// </summary>
        public ObservableCollection<string> DefaultDomainChoices
        {
            get { return this.defaultDomainChoices; }
        }

        /// <summary>
        /// Gets the items we show in the list.
        /// </summary>
        public Collection<string> Items
        {
            get
            {
                return items;
            }
        }

        public string SelectedDomainRestriction
        {
            get
            {
                return selectedDomainRestrictionValue;
            }
            set
            {
                selectedDomainRestrictionValue = value;                
                InvokePropertyChanged("SelectedDomainRestriction");
                // Raises its change notice on every set, even when the value is the same, and then
                // updates Enabled so it follows the restriction choice.
                this.Enabled = this.DomainsRestricted;
            }
        }

        public string DefaultDomain
        {
            get { return this.defaultDomain; }
            set
            {
                // Returns early on an unchanged value, so no change notice is raised.
                if (this.defaultDomain == value)
                {
                   return;
                }

                this.defaultDomain = value;
                InvokePropertyChanged("DefaultDomain");
            }
        }

        public bool ShowDomainField
        {
            get { return this.showDomainField; }
            set
            {
                if (this.showDomainField != value)
                {
                    this.showDomainField = value;
                    InvokePropertyChanged("ShowDomainField");
                }
            }
        }

        public ObservableCollection<string> DomainRestrictionValues
        {
            get { return this.domainRestrictionValues; }
        }

        /// <summary>
        /// Set from SelectedDomainRestriction: true for specific domains, false for "any domain".
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                if (this.enabled == value)
                {
                    return;
                }

                this.enabled = value;
                InvokePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Gets the Add command
        /// </summary>        
        public ICommand AddDomain { get; private set; }

        /// <summary>
        /// Gets the Edit command
        /// </summary>        
        public ICommand EditDomain { get; private set; }

        /// <summary>
        /// Gets the Remove command
        /// </summary>        
        public ICommand RemoveDomain { get; private set; }
        /// <summary>
        /// A field initializer, so the collection exists before any constructor body or
        /// SetExplicitCommonModel uses it.
        /// </summary>
        private readonly ObservableCollection<string> defaultDomainChoices =
            new ObservableCollection<string>();
    }
}
