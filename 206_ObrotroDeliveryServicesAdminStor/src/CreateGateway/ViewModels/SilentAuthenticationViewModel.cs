/*
 * Backs the wizard page that edits a gateway's ordered list of silent authentication URLs. The
 * constructor copies the DTO's URLs into an observable collection, and the add, edit, remove and
 * move commands are each given this view model to act on that collection. Every change to the
 * collection recomputes validity and raises DataModified. SaveChanges writes the collection back
 * into the same DTO and hands it to the roaming business layer, so edits reach the gateway only
 * when SaveChanges is called.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows.Input;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
    using Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// This is the ViewModel for the silent authentication page
    /// </summary>
    public class SilentAuthenticationViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Held by reference, so the list created here in the constructor and rewritten in
        /// SaveChanges belongs to the caller's DTO object.
        /// </summary>
        private readonly RoamingModel.DTO.ExtendedGatewayDTO gatewayDTO;
        private string selectedSilentAuthenticationUrl;
        private ICommand addCommand;
        private ICommand editCommand;
        private ICommand removeCommand;
        private ICommand moveUpCommand;
        private ICommand moveDownCommand;

        public SilentAuthenticationViewModel(RoamingModel.DTO.ExtendedGatewayDTO gateway)
        {
            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            SilentAuthenticationUrls = new ObservableCollection<string>();
            gatewayDTO = gateway;
            if (gatewayDTO.SilentAuthenticationURLs == null)
            {
                // Makes sure a list exists so SaveChanges can call Clear and AddRange without a
                // null check.
                gatewayDTO.SilentAuthenticationURLs = new System.Collections.Generic.List<string>();
            }

            gatewayDTO.SilentAuthenticationURLs.ForEach(elem => SilentAuthenticationUrls.Add(elem));

            // Subscribed after the initial copy, so loading the existing URLs raises no
            // DataModified; validity is computed once, explicitly, on the next line instead.
            SilentAuthenticationUrls.CollectionChanged += OnSilentAuthenticationUrLsCollectionChanged;

            this.UpdateHasDataFlag();
        }

        private void OnSilentAuthenticationUrLsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateHasDataFlag();
            this.OnPropertyChanged("DataModified");
        }

        public RoamingModel.DTO.ExtendedGatewayDTO GatewayDTO
        {
            get { return gatewayDTO; }
        }

        public ObservableCollection<string> SilentAuthenticationUrls { get; private set; }

        public string SelectedSilentAuthenticationUrl
        {
            get { return selectedSilentAuthenticationUrl; }
            set
            {
                // Raises a change only when the selection actually differs. Nothing here ties the
                // selection to membership in SilentAuthenticationUrls.
                if (selectedSilentAuthenticationUrl != value)
                {
                    selectedSilentAuthenticationUrl = value;
                    this.OnPropertyChanged("SelectedSilentAuthenticationUrl");
                }
            }
        }

        private void UpdateHasDataFlag()
        {
            this.UpdateIsValidFlags();
        }

        public override void OnShow()
        {
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageSilentAuthentication_DisplayName; }
        }

        public override string TitleText
        {
            get { return Resources.WizardPageSilentAuthentication_TitleText; }
        }

        public override string DescriptionText
        {
            get { return Resources.WizardPageSilentAuthentication_DescriptionText; }
        }

        /// <summary>
        /// For an empty list, Count 0 makes IsValid false, InvalidReason the access controller
        /// error resource and HasAllData false. Adding one URL flips all three and clears the
        /// reason to null.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            // there has to be at least one silent authentication url
            IsValid = SilentAuthenticationUrls.Count > 0;
            InvalidReason = IsValid ? null : Resources.SilentAuthenticationViewModel_AccessController_Error;
            HasAllData = IsValid;
        }

        /// <summary>
        /// save the changes that were made for the gateway dto
        /// </summary>
        public override void SaveChanges()
        {
            // Clearing and then adding keeps the DTO list in the same order as the collection, so
            // reordering done by the up and down commands is saved.
            GatewayDTO.SilentAuthenticationURLs.Clear();
            GatewayDTO.SilentAuthenticationURLs.AddRange(SilentAuthenticationUrls);
            // The business layer is resolved from the IoC container at save time rather than held
            // in a field.
            IRoamingBL roamingBl = IoC.Resolve<IRoamingBL>();
            roamingBl.UpdateGateway(GatewayDTO);
        }

        public ICommand AddSilentAuthenticationUrl
        {
            get
            {
                // Each command is built on first access and then cached, so bindings that read the
                // property repeatedly get the same instance.
                return addCommand ?? (addCommand = new AddSilentAuthenticationUrlCommand(this));
            }
        }

        public ICommand EditSilentAuthenticationUrl
        {
            get
            {
                return editCommand ?? (editCommand = new EditSilentAuthenticationUrlCommand(this));
            }
        }

        public ICommand RemoveSilentAuthenticationUrl
        {
            get
            {
                return removeCommand ?? (removeCommand = new RemoveSilentAuthenticationUrlCommand(this));
            }
        }

        public ICommand MoveSilentAuthenticationUrlUp
        {
            get
            {
                return moveUpCommand ?? (moveUpCommand = new MoveSilentAuthenticationUrlUpCommand(this));
            }
        }

        public ICommand MoveSilentAuthenticationUrlDown
        {
            get
            {
                return moveDownCommand ?? (moveDownCommand = new MoveSilentAuthenticationUrlDownCommand(this));
            }
        }
    }
}
