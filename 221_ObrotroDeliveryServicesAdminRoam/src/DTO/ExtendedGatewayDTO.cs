/*
 * Wraps a GatewayDTO for editing by copying its settings and deriving UI helpers from them: the
 * callback URL without its suffix, a Yes/No in-use text, a help text that follows the gateway
 * version, and a usage category. Changing the version re-runs SyncLogonType. Changing the usage
 * rewrites Logon and raises GatewayChanged, so the logon type stays consistent with both. The copy
 * constructor must copy Logon before syncing and must compute the usage last, because both steps
 * read fields copied earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.RoamingModel.Properties;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class ExtendedGatewayDTO : GatewayDTO
    {
        #region Instantiation

        /// <summary>
        /// Raised only when GatewayUsage actually changes value; it carries EventArgs.Empty.
        /// </summary>
        public event EventHandler GatewayChanged;


        /// <summary>
        /// The version is set through base so the override's SyncLogonType does not run, which
        /// would turn the still-None Logon into Domain. The PropertyChanged handler is attached
        /// last, so these initial sets raise no help-text notification.
        /// </summary>
        public ExtendedGatewayDTO()
        {
            base.AccessGatewayVersion = AccessGatewayVersion.Version10_0_69_4;
            GatewayKnowsLogonType = LogonType.GatewayKnows;
            SessionReliability = true;
            SecureTicketAuthorityURLs = new List<SecureTicketAuthority>();
            IsInUseText = Resources.No;
            PropertyChanged += OnGatewayDTOPropertyChanged;
        }

        /// <summary>
        /// GatewayURLHelpText is computed from AccessGatewayVersion and has no setter, so a version
        /// change is relayed as a change of that text.
        /// </summary>
        void OnGatewayDTOPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AccessGatewayVersion")
            {
                RaisePropertyChanged("GatewayURLHelpText");
            }
        }

        /// <summary>
        /// Assigning the lists and dictionaries copies their references, so this object shares them
        /// with gatewayDTO instead of holding copies.
        /// </summary>
        public ExtendedGatewayDTO(GatewayDTO gatewayDTO)
            : this()
        {
            ID = gatewayDTO.ID;
            Name = gatewayDTO.Name;
            Address = gatewayDTO.Address;
            // Set through base so that syncing waits until Logon and SmartCardFallback are copied;
            // SyncLogonType then runs once, explicitly, below.
            base.AccessGatewayVersion = gatewayDTO.AccessGatewayVersion;

            Logon = gatewayDTO.Logon;
            SmartCardFallback = gatewayDTO.SmartCardFallback;

            SyncLogonType();

            Default = gatewayDTO.Default;
            ClusterNodes = gatewayDTO.ClusterNodes;

            DeploymentType = gatewayDTO.DeploymentType;
            RequestTicketTwoSTA = gatewayDTO.RequestTicketTwoSTA;
            SecureTicketAuthorityURLs = gatewayDTO.SecureTicketAuthorityURLs;
            SessionReliability = gatewayDTO.SessionReliability;
            CallbackURL = gatewayDTO.CallbackURL;

            CallbackURLRoot = string.IsNullOrEmpty(CallbackURL) ? null : CallbackURL.Replace(GatewayDTO.CallbackURLSuffix, string.Empty);

            SilentAuthenticationURLs = gatewayDTO.SilentAuthenticationURLs;
            IPAddress = gatewayDTO.IPAddress;
            ServicesUsingGateway = gatewayDTO.ServicesUsingGateway;
            // Shows Yes when at least one service references this gateway.
            IsInUseText = gatewayDTO.ServicesUsingGateway.Count > 0 ? Resources.Yes : Resources.No;
            StasUseLoadBalancing = gatewayDTO.StasUseLoadBalancing;
            StaBypassDuration = gatewayDTO.StaBypassDuration;
            NetScalerTrustCertificates = gatewayDTO.NetScalerTrustCertificates;
            GslbAddress = gatewayDTO.GslbAddress;
            // Comes last because GetNetscalerUsageType reads Logon and SecureTicketAuthorityURLs.
            // The setter acts only if the result differs from the field's current value; no
            // GatewayChanged subscriber can exist yet.
            GatewayUsage = GetNetscalerUsageType();
        }

        #endregion

        #region Generic Properties
        public LogonType GatewayKnowsLogonType { get; set; }

        public List<AccessGatewayVersion> AccessGatewayVersions
        {
            // Builds a new list of every enum value on each read, for use as a choice list.
            get { return Enum.GetValues(typeof (AccessGatewayVersion)).Cast<AccessGatewayVersion>().ToList(); }
        }

        /// <summary>
        /// Gets and Sets the Ag version. When set, will sync the logon type
        /// </summary>
        public override AccessGatewayVersion AccessGatewayVersion
        {
            get
            {
                return base.AccessGatewayVersion;
            }
            set
            {
                // Re-setting the same version skips both the sync and the notifications. A real
                // change raises AccessGatewayVersion and, through the handler, GatewayURLHelpText.
                if (base.AccessGatewayVersion != value)
                {
                    base.AccessGatewayVersion = value;
                    SyncLogonType();
                }
            }
        }

        /// <summary>
        /// Version9x or Version10_0_69_4 (the default): None becomes Domain, and the fallback is cleared unless Logon is
        /// SmartCard. Other versions force GatewayKnows, replacing even UsedForHDXOnly.
        /// </summary>
        protected void SyncLogonType()
        {
            if (AccessGatewayVersion == AccessGatewayVersion.Version9x || AccessGatewayVersion == AccessGatewayVersion.Version10_0_69_4)
            {
                // Only None is converted. A 9x gateway with Logon GatewayKnows keeps it but has
                // its SmartCardFallback cleared.
                if (Logon == LogonType.GatewayKnows || Logon == LogonType.None)
                {
                    if (Logon == LogonType.None)
                    {
                        Logger.TraceInfo(string.Format("Updating Logon to: {0}", LogonType.Domain));
                        Logon = LogonType.Domain;
                    }                    
                }

                if (Logon != LogonType.SmartCard)
                {
                    SmartCardFallback = LogonType.None;
                }
            }
            else
            {
                if (Logon != LogonType.GatewayKnows)
                {
                    Logger.TraceInfo(string.Format("Updating Logon to: {0}", LogonType.GatewayKnows));
                    Logon = LogonType.GatewayKnows;
                }                
            }
        }

        private NetscalerUsage gatewayUsage;
        /// <summary>
        /// Adds a helper property as to which type of auth/ xa rr gateway this is. 
        /// Once this helper property is introduced, we will take care of calculating the ui-netscalerusage prop and setting the setter property accordingly.
        /// Also, when the setter property value changes from what it was earlier, we need to trigger a change notification in the service to update service roaming records.
        /// </summary>
        public NetscalerUsage GatewayUsage
        {
            get
            {
                return gatewayUsage;
            }
            set
            {
                if (gatewayUsage != value)
                {
                    gatewayUsage = value;

                    // HDX_routing_only forces UsedForHDXOnly; any other usage keeps an existing
                    // Logon. For example, None with Authentication_only becomes Domain, and
                    // SmartCard with HDX_routing_only becomes UsedForHDXOnly, which also clears
                    // SmartCardFallback through the Logon setter.
                    if (Logon != LogonType.None)
                    {
                        Logon = gatewayUsage != NetscalerUsage.HDX_routing_only ? Logon : LogonType.UsedForHDXOnly;
                    }
                    else
                    {
                        Logon = gatewayUsage != NetscalerUsage.HDX_routing_only ? LogonType.Domain : LogonType.UsedForHDXOnly;
                    }

                    if (GatewayChanged != null)
                    {
                        RaiseGatewayChangedEvent(EventArgs.Empty);
                    }

                    RaisePropertyChanged("GatewayUsage");
                }
            }
        }

        private void RaiseGatewayChangedEvent(EventArgs args)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke.
            EventHandler handler = GatewayChanged;
            if (handler != null) handler(this, args);
        }

        private string callbackURLRoot;
        /// <summary>
        /// Helper property which gets the callback URL without the silent authentication suffix appended at the end.
        /// </summary>
        public string CallbackURLRoot
        {
            get { return callbackURLRoot; }
            set
            {
                if (callbackURLRoot != value)
                {
                    // Leading and trailing blanks are trimmed, and null or empty is stored as
                    // null. CallbackURL then receives the root and appends the suffix itself.
                    callbackURLRoot = !string.IsNullOrEmpty(value)? value.Trim() : null;
                    CallbackURL = callbackURLRoot;
                    RaisePropertyChanged("CallbackURLRoot");
                }
            }
        }

        /// <summary>
        /// Gets Gateway URL help text
        /// </summary>
        public string GatewayURLHelpText
        {
            get
            {
                // Only Version5x gets the text that mentions a logon point.
                if (AccessGatewayVersion == AccessGatewayVersion.Version5x)
                {
                    return Resources.GatewayUrl_HelpTextWithLogonPoint;
                }
                else
                {
                    return Resources.GatewayUrl_HelpText;
                }
            }
        }

        /// <summary>
        /// Indicates whether gateway is being associated with a service or not
        /// </summary>
        public string IsInUseText { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Empties the STA list in place and turns off reliability, two-STA ticketing and load
        /// balancing. The bypass duration goes back to the same one hour that the GatewayDTO
        /// constructor sets.
        /// </summary>
        public void DefaultSTAConfig()
        {
            SecureTicketAuthorityURLs.Clear();
            SessionReliability = false;
            RequestTicketTwoSTA = false;
            StasUseLoadBalancing = false;
            StaBypassDuration = new TimeSpan(1, 0, 0);
        }

        /// <summary>
        /// The IP address becomes an empty string, not null.
        /// </summary>
        public void DefaultAuthConfig()
        {
            SmartCardFallback = LogonType.None;
            IPAddress = string.Empty;
        }

        #endregion
    }
}
