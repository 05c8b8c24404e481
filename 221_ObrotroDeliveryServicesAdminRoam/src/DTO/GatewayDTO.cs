using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.Console.CommonControls;
using Obrotro.DeliveryServices.Admin.RoamingModel.Properties;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// Most setters raise PropertyChanged on every assignment, even with an unchanged value;
    /// CallbackURL raises only on change, and auto-properties raise nothing.
    /// </summary>
    public class GatewayDTO : ViewModelBase, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Read from resources on every access; CallbackURL and CallbackURLRoot both rely on it.
        /// </summary>
        public static string CallbackURLSuffix
        {
            get
            {
                return Resources.SilentAuthCallbackURL_Static;
            }
        }
        #endregion

        #region Public Functions

        public GatewayDTO()
        {
            // Lists and dictionaries stay null here, so GetNetscalerUsageType throws on a fresh
            // instance unless Logon is UsedForHDXOnly.
            StaBypassDuration = new TimeSpan(1, 0, 0);
            GenerateDefaultID();
            SmartCardFallback = LogonType.None;
        }

        /// <summary>
        /// Creates a copy of the GatewayDTO
        /// </summary>
        /// <returns></returns>
        public GatewayDTO Clone()
        {
            // Logon must be assigned before SmartCardFallback, as the Logon setter clears the
            // fallback. CallbackURL already carries the suffix, so it is stored unchanged. The STA
            // list is new but holds the same SecureTicketAuthority objects. ServicesUsingGateway,
            // StaBypassDuration and StasUseLoadBalancing are not assigned, so the clone has null,
            // one hour and false.
            GatewayDTO result = new GatewayDTO
                                    {
                                        ID = this.ID,
                                        Name = this.Name,
                                        IPAddress = this.IPAddress,
                                        AccessGatewayVersion = this.AccessGatewayVersion,
                                        Logon = this.Logon,
                                        SmartCardFallback = this.SmartCardFallback,
                                        Address = this.Address,
                                        Default = this.Default,
                                        DeploymentType = this.DeploymentType,
                                        ClusterNodes = CopyUtilities.CloneList(this.ClusterNodes),
                                        CallbackURL = this.CallbackURL,
                                        SilentAuthenticationURLs = CopyUtilities.CloneList(this.SilentAuthenticationURLs),
                                        SecureTicketAuthorityURLs = (this.SecureTicketAuthorityURLs != null) ? new List<SecureTicketAuthority>(this.SecureTicketAuthorityURLs) : null,
                                        SessionReliability = this.SessionReliability,
                                        RequestTicketTwoSTA = this.RequestTicketTwoSTA,
                                        NetScalerTrustCertificates = this.NetScalerTrustCertificates != null ? new Dictionary<string, string>(this.NetScalerTrustCertificates) : null,
                                        GslbAddress = this.GslbAddress
                                    };

            return result;
        }

        #endregion

        #region Private Helper Methods

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public RewriteMode RWMode
        {
            get { return RewriteMode.NONE; }
        }

        private string ipAdress;
        /// <summary>
        /// Gets or sets the ip address of the netscaler
        /// </summary>
        public string IPAddress
        {
            get { return ipAdress; }
            set
            {
                ipAdress = value;
                RaisePropertyChanged("IPAddress");
            }
        }


        /// <summary>
        /// Used to Support NS10_0 workaround
        /// </summary>
        public virtual AccessGateway Edition
        {
            // Version5x maps to Advanced; every other version, including Default, maps to
            // Enterprise.
            get
            {
                if (AccessGatewayVersion == AccessGatewayVersion.Version5x)
                {
                    return AccessGateway.Advanced;
                }
                else
                {
                    return AccessGateway.Enterprise;
                }
            }
        }

        private AccessGatewayVersion accessGatewayVersion;
        /// <summary>
        /// Gets or sets the access gateway enterprise version
        /// </summary>
        public virtual AccessGatewayVersion AccessGatewayVersion
        {
            get { 
                return accessGatewayVersion; 
            }
            // Raises PropertyChanged even when unchanged; ExtendedGatewayDTO overrides this to
            // sync Logon on real changes.
            set
            {
                accessGatewayVersion = value;
                RaisePropertyChanged("AccessGatewayVersion");
            }
        }

        private LogonType logon;
        /// <summary>
        /// Gets or sets the logon type
        /// </summary>
        public LogonType Logon
        {
            get { return logon; }
            set
            {
                // Any value but SmartCard resets SmartCardFallback to None, so set Logon first and
                // the fallback after. Setting SmartCard keeps the current fallback.
                logon = value;

                if (logon != LogonType.SmartCard)
                {
                    SmartCardFallback = LogonType.None;
                }

                RaisePropertyChanged("Logon");
            }
        }

        private LogonType smartCardFallback;
        /// <summary>
        /// Gets or sets the smart card logon type
        /// </summary>
        public LogonType SmartCardFallback
        {
            get { return smartCardFallback; }
            set
            {
                smartCardFallback = value;
                RaisePropertyChanged("SmartCardFallback");
            }
        }

        private string address;
        /// <summary>
        /// Gets or sets the address of the gateway.
        /// </summary>
        public string Address
        {
            get { return address; }
            set
            {
                // Leading and trailing whitespace is dropped; null stays null.
                address = value != null ? value.Trim() : null;
                RaisePropertyChanged("Address");
            }
        }
        /// <summary>
        /// Gets or sets the gslb address of a gslb gateway
        /// </summary>
        public string GslbAddress { get; set; }

        private string id;
        /// <summary>
        /// Gets or sets the ID of the gateway
        /// </summary>
        public string ID
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        private bool def;
        /// <summary>
        /// Gets or sets whether the gateway is a default gateway
        /// </summary>
        public bool Default
        {
            get { return def; }
            set
            {
                def = value;
                RaisePropertyChanged("Default");
            }
        }

        private DeploymentMode deploymentType;
        /// <summary>
        /// Gets or sets whether the gateway is a cluster node peer or proxy
        /// </summary>
        public DeploymentMode DeploymentType
        {
            get { return deploymentType; }
            set
            {
                deploymentType = value;
                RaisePropertyChanged("DeploymentType");
            }
        }

        /// <summary>
        /// Gets or sets the list of internal gateway cluster access gateways
        /// Specifies FQDN or IP Address of the cluster
        /// </summary>
        public List<string> ClusterNodes
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of services using the gateway
        /// This property can be set by sorting the ServicesRefs
        /// </summary>
        public Dictionary<string, string> ServicesUsingGateway
        {
            get;
            set;
        }

        private string callbackURL;
        /// <summary>
        /// Gets or sets the Silent Authentication callback URL associated with the gateway
        /// </summary>
        public string CallbackURL
        {
            get { return callbackURL; }
            set
            {
                // The equality check uses the value before normalization. Non-empty values lacking
                // the suffix lose trailing '/' and gain it, so "X/" is stored as "X" + suffix;
                // values already ending in it, null and empty are stored as given.
                if (callbackURL != value)
                {
                    callbackURL = value;

                    if(!string.IsNullOrEmpty(callbackURL) && !callbackURL.EndsWith(CallbackURLSuffix))
                    {
                        callbackURL = callbackURL.TrimEnd('/');
                        callbackURL = callbackURL + CallbackURLSuffix;
                    }
                   
                    RaisePropertyChanged("CallbackURL");
                }
            }
        }
                
        /// <summary>
        /// Gets or sets the Silent Authentication URLs associated with the gateway
        /// </summary>
        public List<string> SilentAuthenticationURLs
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the Secure Ticket Authority URLs associated with the gateway
        /// </summary>
        public List<SecureTicketAuthority> SecureTicketAuthorityURLs
        {
            get;
            set;
        }

        private bool sessionReliability;
        /// <summary>
        /// Gets or sets the whether the session reliability should be configured in the gateway
        /// </summary>
        public bool SessionReliability
        {
            get { return sessionReliability; }
            set
            {
                sessionReliability = value;
                RaisePropertyChanged("SessionReliability");
            }
        }

        private bool requestTicketTwoSTA;
        /// <summary>
        /// Gets or sets whether tickets are to be granted from both STAs 
        /// </summary>
        public bool RequestTicketTwoSTA
        {
            get { return requestTicketTwoSTA; }
            set 
            { 
                requestTicketTwoSTA = value;
                RaisePropertyChanged("RequestTicketTwoSTA");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Helper Methods

        private void GenerateDefaultID()
        {
            // Each new gateway gets a unique GUID; Clone and the copy constructor overwrite it
            // with the source's ID.
            ID = Guid.NewGuid().ToString();
        }

        #endregion

        #region AG 4.6 (Panda) Properties
        /// <summary>
        /// Gets or sets the Secure Ticket Authority Bypass Duration
        /// </summary>
        public TimeSpan StaBypassDuration { get; set; }

        ///<summary>
        ///  Gets or sets if STAs use load balancing
        ///</summary>
        public bool StasUseLoadBalancing { get; set; }

        /// <summary>
        /// Gets or sets certificates related to a netscaler gateway
        /// Key: Certificate Name
        /// Value: certBundle obtained from netscaler using NITRO API
        /// </summary>
        public Dictionary<string, string> NetScalerTrustCertificates { get; set; }

        /// <summary>
        /// This method sets the netscaler type based on the logon type and STA configuration
        /// Remark: The current backup/ restore implementation uses Logon setting of a gateway
        /// to store the netscaler usage type. As and when the backup and restore
        /// implementation is changed, we need to change this method.
        /// </summary>
        public NetscalerUsage GetNetscalerUsageType()
        {   
            // SecureTicketAuthorityURLs must be non-null unless Logon is UsedForHDXOnly.
            // UsedForHDXOnly takes precedence over the STA list; otherwise one or more STAs means
            // authentication and HDX routing.
            if (Logon == LogonType.UsedForHDXOnly)
            {
                return NetscalerUsage.HDX_routing_only;
            }
            else
            {
                if (SecureTicketAuthorityURLs.Count > 0)
                {
                    return NetscalerUsage.Authentication_and_HDX_routing;
                }
                else
                {
                    return NetscalerUsage.Authentication_only;
                }
            }
        }

        #endregion

        public override string ToString()
        {
            // May return null when Address is unset.
            return this.Address;
        }
    }
}
