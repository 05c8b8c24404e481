using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Resources;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent a set of configuration settings for accessing Services on different Farms
    /// </summary>
    [Description("A .NET class representing the configuration of Farms in a StoreFront Store service")]
    public class FarmsConfiguration : IConfigObject
    {
        #region Fields and Properties

    #region Private fields

        /// <summary>
        /// A reference to the Store service this configuration is associated with
        /// </summary>
        private StoreService parentService;

    #endregion

        /// <summary>
        /// The name of the farms configuration
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the real time file type association mechanism is enabled
        /// </summary>
        public bool EnableFileTypeAssociation
        {
            get;
            set;
        }

        /// <summary>
        /// Whether to pool sockets that are used to connect to Farms
        /// </summary>
        public bool PooledSockets
        {
            get;
            set;
        }

        /// <summary>
        /// The number of attempts to try reaching a server and retrieving worker credentials
        /// </summary>
        public int ServerCommunicationAttempts
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum amount of time for a single try of retrieving worker credentials
        /// </summary>
        public TimeSpan CommunicationTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// The maximum amount of time for a single attempt to reach a specific server
        /// </summary>
        public TimeSpan ConnectionTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// The CertRevocationPolicy relates to the way that the service handles SSL certificate authentication failures. 
        /// The policy must be a string value that is the type name of a class derived from the System.IdentityModel.CertificateRevocationPolicy class 
        /// making it either the full name of a custom policy or one of the built-in .NET Framework policies ChainNoCheck, ChainFull, PeerNoCheck, PeerTrust, or NoCheck.
        /// </summary>
        public string CertRevocationPolicy
        {
            get;
            set;
        }

        /// <summary>
        /// Whether to authenticate once on one farm and reuse that set of credentials for subsequent connections on other farms
        /// </summary>
        public string MultiFarmAuthenticationMode
        {
            get;
            set;
        }

        /// <summary>
        /// How long to temporarily store data on a Farm after it has been successfully contacted
        /// </summary>
        public TimeSpan LeasingStatusExpiryLeasing
        {
            get;
            set;
        }

        /// <summary>
        /// How long to temporarily store data on a Farm after it has been unsuccessfully contacted
        /// </summary>
        public TimeSpan LeasingStatusExpiryFailed
        {
            get;
            set;
        }

        /// <summary>
        /// How long to temporarily store data when contacting a Farm
        /// </summary>
        public TimeSpan LeasingStatusExpiryPending
        {
            get;
            set;
        }

        /// <summary>
        /// The period between background health check polls
        /// </summary>
        public TimeSpan BackgroundHealthCheckPollingPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Whether to do an advanced health check
        /// </summary>
        public bool AdvancedHealthCheck
        {
            get;
            set;
        }

        /// <summary>
        /// The group of Farms to which these settings apply
        /// </summary>
        public Farms Farms
        {
            get;
            private set;
        }
        /// <summary>
        /// A reference to the Store service this configuration is associated with
        /// </summary>
        internal StoreService ParentService
        {
            get { return parentService; }
            // Setting the parent here cascades through Farms to every farm it holds, so the whole
            // tree points at the same service.
            set { parentService = value; Farms.ParentService = value; }
        }

    #endregion

    #region Methods

        #region Constructors

        /// <summary>
        /// Creates a default instance
        /// </summary>
        public FarmsConfiguration()
        {
            // Farms must exist before ParentService is ever set, because the ParentService setter
            // passes the service straight on to Farms.
            Farms = new Farms();
            // The defaults give a 30 second limit per credential retrieval and a 6 second limit
            // per attempt to reach one server. ServerCommunicationAttempts and
            // BackgroundHealthCheckPollingPeriod keep their type defaults of zero.
            CommunicationTimeout = TimeSpan.FromSeconds(30);
            ConnectionTimeout = TimeSpan.FromSeconds(6);
            CertRevocationPolicy = "NoCheck";
            // A farm is held as failed or as leasing for 300 seconds (five minutes), but as
            // pending for only 30 seconds.
            LeasingStatusExpiryFailed = TimeSpan.FromSeconds(300);
            LeasingStatusExpiryLeasing = TimeSpan.FromSeconds(300);
            LeasingStatusExpiryPending = TimeSpan.FromSeconds(30);
        }

        #endregion

        /// <summary>
        /// A method to clone this entire configuration
        /// </summary>
        /// <returns></returns>
        public FarmsConfiguration Clone()
        {
            // Farms is rebuilt through Farms.Clone, so the copy shares no farm objects with this
            // instance. ParentService is not copied, so the clone starts detached from any Store
            // service.
            var clonedSettings = new FarmsConfiguration
                                 {
                                     Name = Name,
                                     CommunicationTimeout = CommunicationTimeout,
                                     ConnectionTimeout = ConnectionTimeout,
                                     CertRevocationPolicy = CertRevocationPolicy,
                                     EnableFileTypeAssociation = EnableFileTypeAssociation,
                                     LeasingStatusExpiryFailed = LeasingStatusExpiryFailed,
                                     LeasingStatusExpiryLeasing = LeasingStatusExpiryLeasing,
                                     LeasingStatusExpiryPending = LeasingStatusExpiryPending,
                                     MultiFarmAuthenticationMode = MultiFarmAuthenticationMode,
                                     PooledSockets = PooledSockets,
                                     ServerCommunicationAttempts = ServerCommunicationAttempts,
                                     BackgroundHealthCheckPollingPeriod = BackgroundHealthCheckPollingPeriod,
                                     AdvancedHealthCheck = AdvancedHealthCheck,
                                     Farms = Farms.Clone()
                                 };

            return clonedSettings;
        }

        /// <summary>
        /// A very basic implementation of ToString
        /// </summary>
        /// <returns>The most useful parts of the instance in a single string</returns>
        public override string ToString()
        {
            // The output uses short tags (FTA for file type association, SCA for server
            // communication attempts and so on) to keep it to a single line. Eleven placeholders
            // are filled from the first eleven arguments.
            string basicString = 
                string.Format("FTA:{0},PSOC:{1},SCA:{2},CMTO:{3},CNTO:{4},MFAM:{5},LSEL:{6},LSEF:{7},LSEP:{8},BHPP:{9},AHC={10}",
                              EnableFileTypeAssociation, 
                              PooledSockets, 
                              ServerCommunicationAttempts,
                              CommunicationTimeout, 
                              ConnectionTimeout, 
                              MultiFarmAuthenticationMode, 
                              LeasingStatusExpiryLeasing, 
                              LeasingStatusExpiryFailed,
                              LeasingStatusExpiryPending,
                              BackgroundHealthCheckPollingPeriod,
                              AdvancedHealthCheck,
                              CertRevocationPolicy);

            return basicString;
        }
        #endregion
    }
}
