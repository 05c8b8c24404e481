/*
 * Backs the wizard page that edits a gateway's Secure Ticket Authority list and ticketing options.
 * The constructor copies the DTO's STAs into two parallel observable collections and copies its
 * session reliability, load-balancing and bypass-duration settings into properties. It also ties
 * page visibility to the gateway's usage. Commands receive this view model to edit the lists,
 * UpdateIsValidFlags checks the edited state, and SaveChanges writes it back to the DTO and passes
 * the DTO to IRoamingBL.UpdateGateway. Authentication-only gateways skip the STA checks and get
 * the default STA configuration on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using IServiceLocator = Obrotro.DeliveryServices.Admin.Utils.IoC;
namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    public class SecureTicketAuthorityViewModel : WizardPageViewModelBase
    {
        #region Private Members

        private readonly ExtendedGatewayDTO gatewayDTO;

        // Attributes for Secure Ticket Authority.
        private bool sessionReliability;
        private bool requestTicketTwoSTA;
        private bool areStaServersLoadBalanced;
        /// <summary>
        /// The bypass duration is held as separate hour, minute and second fields. Hours may exceed
        /// 23 because whole days are folded into them.
        /// </summary>
        private int bypassFailedSTAHours;
        private int bypassFailedSTAMinutes;
        private int bypassFailedSTASeconds;

        private string selectedSecureTicketAuthorityUrl;

        #endregion

        #region Ctor

        public SecureTicketAuthorityViewModel(ExtendedGatewayDTO gateway)
        {
            SecureTicketAuthorityUrls = new ObservableCollection<string>();
            SecureTicketAuthoritys = new ObservableCollection<SecureTicketAuthority>();

            gatewayDTO = gateway;

            // A null list is replaced so that the ForEach calls below, and Clear and AddRange in
            // SaveChanges, have a list to work on.
            if (gatewayDTO.SecureTicketAuthorityURLs == null)
                gatewayDTO.SecureTicketAuthorityURLs = new List<SecureTicketAuthority>();

            // Both collections are filled in the same order from the DTO. Validation counts the
            // URL strings, while SaveChanges stores the SecureTicketAuthority objects.
            gatewayDTO.SecureTicketAuthorityURLs.ForEach(elem => SecureTicketAuthorityUrls.Add(elem.StaUrl));
            gatewayDTO.SecureTicketAuthorityURLs.ForEach(elem => SecureTicketAuthoritys.Add(new SecureTicketAuthority(elem.StaUrl, elem.StaValidationEnabled, elem.StaValidationSecret)));

            // Subscribing only after the initial fill keeps the copied entries from marking the
            // page as changed.
            SecureTicketAuthorityUrls.CollectionChanged += OnSecureTicketAuthorityUrlsCollectionChanged;

            SessionReliability = gatewayDTO.SessionReliability;
            RequestTicketTwoSTA = gatewayDTO.RequestTicketTwoSTA;
            AreStaServersLoadBalanced = gatewayDTO.StasUseLoadBalancing;
            if (gatewayDTO.StaBypassDuration.TotalSeconds > 0)
            {
                // Days are folded into hours: a stored duration of 1 day 2 h 3 min 4 s shows as 26
                // h, 3 min, 4 s.
                BypassFailedSTAHours = gatewayDTO.StaBypassDuration.Hours + gatewayDTO.StaBypassDuration.Days * 24;
                BypassFailedSTAMinutes = gatewayDTO.StaBypassDuration.Minutes;
                BypassFailedSTASeconds = gatewayDTO.StaBypassDuration.Seconds;
            }
            else
            {
                // A zero or negative stored duration is shown as 0 h 0 min 1 s, the smallest value
                // UpdateIsValidFlags accepts.
                BypassFailedSTAHours = BypassFailedSTAMinutes = 0;
                //Minimum time span is 1 sec
                BypassFailedSTASeconds = 1;
            }
        
            //If AccessGatewayServer is storefront netscaler then set the optional steps to default
            if (gateway.GatewayUsage == NetscalerUsage.Authentication_only)
            {
                // Authentication-only gateways need no STAs, so the page starts valid and
                // complete. Otherwise it starts invalid and incomplete until the URL list changes
                // and validation runs.
                IsValid = HasAllData = true;
            }
            else
            {
                IsValid = HasAllData = false;
            }

            if (gateway.GatewayUsage == NetscalerUsage.Authentication_only)
                IsVisible = false;

            // Whenever the gateway later raises GatewayChanged, the page is hidden for
            // authentication-only usage and shown otherwise.
            gatewayDTO.GatewayChanged += handleVisibilityChange;
        }

        private void handleVisibilityChange(object sender, EventArgs e)
        {
            if (gatewayDTO.GatewayUsage == NetscalerUsage.Authentication_only)
            {
                IsVisible = false;
            }
            else
            {
                IsVisible = true;
            }
        }

        #endregion

        #region Properties

        public ExtendedGatewayDTO GatewayDTO
        {
            get { return gatewayDTO; }
        }

        public ObservableCollection<SecureTicketAuthority> SecureTicketAuthoritys { get; private set; }
       
        public ObservableCollection<string> SecureTicketAuthorityUrls { get; private set; }
        
        public string SelectedSecureTicketAuthorityUrl
        {
            get { return selectedSecureTicketAuthorityUrl; }
            set
            {
                if (value != selectedSecureTicketAuthorityUrl)
                {
                    selectedSecureTicketAuthorityUrl = value;
                    OnPropertyChanged("SelectedSecureTicketAuthorityUrl");
                    // Changing the selection alone clears IsDirty until the URL collection has
                    // been modified.
                    if (!HasCollectionChanged)
                    {
                        IsDirty = false;
                    }
                }
            }
        }

        public bool SessionReliability
        {
            get { return sessionReliability; }
            set
            {
                if (sessionReliability != value)
                {
                    sessionReliability = value;
                    OnPropertyChanged("SessionReliability");
                }

                // Whenever session reliability ends up off, the two-STA ticket flag is cleared
                // through its field, bypassing the RequestTicketTwoSTA setter.
                if (!sessionReliability)
                {
                    requestTicketTwoSTA = false;
                }
            }
        }

        public bool RequestTicketTwoSTA
        {
            get { return requestTicketTwoSTA; }
            set
            {
                if (requestTicketTwoSTA != value)
                {
                    requestTicketTwoSTA = value;
                    OnPropertyChanged("RequestTicketTwoSTA");
                }
            }
        }

        public bool AreStaServersLoadBalanced
        {
            get { return areStaServersLoadBalanced; }
            set
            {
                if (areStaServersLoadBalanced != value)
                {
                    areStaServersLoadBalanced = value;
                    OnPropertyChanged("LoadBalanceSTAServers");
                }
            }
        }

        public int BypassFailedSTAHours
        {
            get { return bypassFailedSTAHours; }
            set
            {
                if (bypassFailedSTAHours != value)
                {
                    bypassFailedSTAHours = value;
                    OnPropertyChanged("BypassFailedSTAHours");
                }
            }
        }

        public int BypassFailedSTAMinutes
        {
            get { return bypassFailedSTAMinutes; }
            set
            {
                if (bypassFailedSTAMinutes != value)
                {
                    bypassFailedSTAMinutes = value;
                    OnPropertyChanged("BypassFailedSTAMinutes");
                }
            }
        }

        public int BypassFailedSTASeconds
        {
            get { return bypassFailedSTASeconds; }
            set
            {
                if (bypassFailedSTASeconds != value)
                {
                    bypassFailedSTASeconds = value;
                    OnPropertyChanged("BypassFailedSTASeconds");
                }
            }
        }

        private bool HasCollectionChanged
        {
            get;
            set;
        }

        #endregion

        #region IWizardPageViewModel implementation

        public override void OnShow() { }

        public override string DisplayName
        {
            get { return Resources.WizardPageSecureTicketAuthority_DisplayName; }
        }

        public override string TitleText
        {
            get { return Resources.WizardPageSecureTicketAuthority_TitleText; }
        }

        public override string DescriptionText
        {
            get { return Resources.WizardPageSecureTicketAuthority_DescriptionText; }
        }

        /// <summary>
        /// Checks run in sequence and each failure overwrites InvalidReason, so the last failing
        /// check decides the message. For example, with one STA, load balancing on and a zero
        /// duration, the bypass-duration message is shown. The STA count checks are skipped for
        /// authentication-only gateways.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            IsValid = true;
            InvalidReason = null;

            if (gatewayDTO.GatewayUsage != NetscalerUsage.Authentication_only)
            {
                if (SecureTicketAuthorityUrls.Count == 0)
                {
                    IsValid = false;
                    InvalidReason = Resources.WizardPageSecureTicketAuthority_NoStas_Error;
                }

                // Load balancing needs at least two STAs, so exactly one STA with load balancing
                // on is rejected.
                if (SecureTicketAuthorityUrls.Count == 1 && AreStaServersLoadBalanced)
                {
                    IsValid = false;
                    InvalidReason = Resources.WizardPageSecureTicketAuthority_OnlyOneStaAndLoadBalancing_Error;
                }
            }

            //TimeSpan should be atleast 1 sec.
            TimeSpan duration = new TimeSpan(BypassFailedSTAHours, BypassFailedSTAMinutes, BypassFailedSTASeconds);
            var second = TimeSpan.TicksPerSecond;
            // TicksPerSecond is 10,000,000. A duration of 0 h 0 min 0 s gives 0 ticks and fails,
            // while 0 h 0 min 1 s passes. Negative parts can also bring the total below one
            // second.
            if (duration.Ticks < second)
            {
                IsValid = false;
                InvalidReason = Resources.WizardPageSecureTicketAuthority_ByPassDurationValidationErrorMessage;
            }
        }

        public override void SaveChanges()
        {
            // Clearing first replaces the list instead of appending to it, so saving the page
            // twice does not duplicate STAs.
            GatewayDTO.SecureTicketAuthorityURLs.Clear();

            //If AccessGatewayServer is for storefront netscaler then set the optional fields to default
            if (GatewayDTO.GatewayUsage == NetscalerUsage.Authentication_only)
            {
                // For authentication-only usage, the edited list and options are discarded in
                // favour of the DTO's default STA configuration.
                GatewayDTO.DefaultSTAConfig();
            }
            else
            {
                gatewayDTO.SecureTicketAuthorityURLs.AddRange(SecureTicketAuthoritys);
                
                gatewayDTO.SessionReliability = SessionReliability;
                gatewayDTO.RequestTicketTwoSTA = RequestTicketTwoSTA;
                gatewayDTO.StasUseLoadBalancing = AreStaServersLoadBalanced;
                // TimeSpan normalizes oversized hours, so 26 h 3 min 4 s is stored as 1 day 2 h 3
                // min 4 s, which matches how the constructor reads it back.
                gatewayDTO.StaBypassDuration =
                    new TimeSpan(bypassFailedSTAHours, bypassFailedSTAMinutes, bypassFailedSTASeconds);
            }
            // The business layer is resolved from IoC at save time and given the updated DTO.
            IRoamingBL roamingBl = IoC.Resolve<IRoamingBL>();
            roamingBl.UpdateGateway(GatewayDTO);
        }

        #endregion

        #region ICommand wrappers

        public ICommand AddSTAUrl
        {
            // Each command is created on first access and cached in the fields below, so bindings
            // see the same instance. Each command receives this view model.
            get { return addCommand ?? (addCommand = new AddSTAUrlCommand(this)); }
        }

        public ICommand EditSTAUrl
        {
            get { return editCommand ?? (editCommand = new EditSTAUrlCommand(this)); }
        }

        public ICommand RemoveSTAUrl
        {
            get { return removeCommand ?? (removeCommand = new RemoveSTAUrlCommand(this)); }
        }

        public ICommand MoveSTAUrlUp
        {
            get { return moveUpCommand ?? (moveUpCommand = new MoveSTAUrlUpCommand(this)); }
        }

        public ICommand MoveSTAUrlDown
        {
            get { return moveDownCommand ?? (moveDownCommand = new MoveSTAUrlDownCommand(this)); }
        }

        private ICommand addCommand;
        private ICommand editCommand;
        private ICommand removeCommand;
        private ICommand moveUpCommand;
        private ICommand moveDownCommand;

        #endregion

        #region Private Methods

        private void OnSecureTicketAuthorityUrlsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, replace or move in the URL list marks the data as modified and
            // records the change for the selection setter.
            OnPropertyChanged("DataModified");
            HasCollectionChanged = true;
            // For gateways that use STAs, any edit to the list marks the page as having all its
            // data, even when the list becomes empty. UpdateIsValidFlags then rejects an empty
            // list.
            if (gatewayDTO.GatewayUsage != NetscalerUsage.Authentication_only)
            {
                HasAllData = true;
            }
        }

        #endregion

    }
}
