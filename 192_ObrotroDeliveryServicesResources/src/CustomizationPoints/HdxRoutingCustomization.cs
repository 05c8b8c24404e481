namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using com.obrotro.wing.config;
    using com.obrotro.wing.core;
    using com.obrotro.wing.types;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
    using Address = Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.Address;

    /// <summary>
    /// HdxRouting customization entry point.
    /// </summary>
    public class HdxRoutingCustomization : BaseCustomizationPoint<IHdxRoutingModifier>
    {
        #region Constants and Fields

        /// <summary>
        /// The set of valid Sta URI Schemes.
        /// </summary>
        private static readonly HashSet<string> ValidStaUriSchemes = new HashSet<string>(new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The default gateway name.
        /// </summary>
        private const string DefaultCustomGatewayName = "Custom";

        /// <summary>
        /// Caches StaClients by key.
        /// </summary>
        private readonly ConcurrentDictionary<string, IStaClient> cachedStaClients = new ConcurrentDictionary<string, IStaClient>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HdxRoutingCustomization"/> class.
        /// </summary>
        /// <param name="modifier">The modifier.</param>
        public HdxRoutingCustomization(IHdxRoutingModifier modifier)
            : base(modifier, "HdxRouting")
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Modifies the alternate address. Supports full customization when ValidationsEnabled is disabled.
        /// </summary>
        /// <param name="alternateAddress">
        /// The alternate address.
        /// </param>
        /// <param name="context">
        /// The CustomizationContextData.
        /// </param>
        /// <exception cref="ValidationException">Thrown if the input is disabled.</exception>
        /// <returns>The <see cref="alternateAddress"/> after it was customized.</returns>
        public bool ModifyAlternateAddress(bool alternateAddress, CustomizationContextData context)
        {
            // A bool result is never null, so only the extended validator could reject it, and
            // that validator accepts every value.
            return
               this.Modify(
                   alternateAddress,
                   aa => this.Modifier.ModifyAlternateAddress(aa, context),
                   this.ValidateAlternateAddress);
        }

        /// <summary>
        /// Modifies the gateway. Supports full customization when ValidationsEnabled is disabled. Falls back to default gateway info if null is returned by the customization code.
        /// </summary>
        /// <param name="gateway">
        /// The gateway.
        /// </param>
        /// <param name="context">
        /// The CustomizationContextData.
        /// </param>
        /// <exception cref="ValidationException">Thrown if the input is disabled</exception>
        /// <returns>The <see cref="gateway"/> after it was customized. Can be null, if user code doesn't specify one.</returns>
        public GatewayState ModifyGateway(GatewayState gateway, CustomizationContextData context)
        {
            // A null gateway is allowed here; it passes both validators and
            // ConvertFromCustomizationContract turns it into a null GatewayState.
            return this.Modify(
                gateway,
                gw => this.Modifier.ModifyGateway(gw, context),
                ContractConverter.ConvertToContract,
                this.ConvertFromCustomizationContract,
                this.ValidateGateway, 
                allowNullResult: true,
                basicValidator: this.ValidateGatewaySupportsHdxRouting);
        }

        /// <summary>
        /// Modifies the ICA address. Supports full customization when ValidationsEnabled is disabled.
        /// </summary>
        /// <param name="icaAddress">
        /// The original ICA addressSupports value.
        /// </param>
        /// <param name="context">
        /// The CustomizationContextData.
        /// </param>
        /// <exception cref="ValidationException">Thrown if the input is disabled</exception>
        /// <returns>The <see cref="icaAddress"/> after it was customized.</returns>
        public ServiceAddress ModifyIcaAddress(ServiceAddress icaAddress, CustomizationContextData context)
        {
            // An extension may return null for the address, which is then rejected or replaced by
            // the original under the modifier's fallback setting.
            return
                this.Modify(
                    icaAddress,
                    addr => this.Modifier.ModifyHdxAddress(addr, context),
                    ContractConverter.ConvertToCustomizationContract,
                    ContractConverter.ConvertFromCustomizationContract,
                    this.ValidateAddress);
        }

        /// <summary>
        /// Modifies the CGP address. Supports full customization when ValidationsEnabled is disabled.
        /// </summary>
        /// <param name="cgpAddress">
        /// The original CGP address.
        /// </param>
        /// <param name="context">
        /// The CustomizationContextData.
        /// </param>
        /// <exception cref="ValidationException">Thrown if the input is disabled</exception>
        /// <returns>The <see cref="cgpAddress"/> after it was customized.</returns>
        public ServiceAddress ModifyCgpAddress(ServiceAddress cgpAddress, CustomizationContextData context)
        {
            return
                this.Modify(
                    cgpAddress,
                    addr => this.Modifier.ModifyCgpAddress(addr, context),
                    ContractConverter.ConvertToCustomizationContract,
                    ContractConverter.ConvertFromCustomizationContract,
                    this.ValidateAddress);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts the contract of the specified gateway.
        /// </summary>
        /// <param name="gateway">
        /// The gateway data contract.
        /// </param>
        /// <returns>
        /// The converted server.
        /// </returns>
        private GatewayState ConvertFromCustomizationContract(GatewayData gateway)
        {
            // Null must remain null rather than become a default gateway, because a null gateway
            // forces a legacy call home.
            if (gateway == null)
            {
                return null;
            }

            // The STA client is looked up or created during conversion, which runs after
            // validation, so URLs that failed validation do not create a client.
            return new GatewayState
            {
                Name = gateway.Name ?? DefaultCustomGatewayName,
                Address = "<ignored>", // Not relevant for HDX Routing
                StaClient = this.GetStaClient(gateway.StaUrls, gateway.UseLoadBalancing),
                EnableSessionReliability = gateway.EnableSessionReliability,
                UseTwoTickets = gateway.UseTwoTickets,
                SSLProxyHost = ContractConverter.ConvertToHostAndPortFromContractAddress(gateway.Address)
            };
        }

        /// <summary>
        /// Gets a Sta client.
        /// </summary>
        /// <param name="staUrls">The list of Sta URLs.</param>
        /// <param name="useLoadBalancing">Whether to use load balancing.</param>
        /// <returns>A Sta client.</returns>
        private IStaClient GetStaClient(IReadOnlyList<string> staUrls, bool useLoadBalancing)
        {
            // Equal URL lists with the same load-balancing mode share one cached client for the
            // lifetime of this instance.
            var key = this.CreateStaGroupKey(staUrls, useLoadBalancing);
            // GetOrAdd can run the factory more than once under contention; only one of the
            // resulting clients is stored.
            return this.cachedStaClients.GetOrAdd(key, _ => this.CreateStaClient(staUrls, useLoadBalancing));
        }

        /// <summary>
        /// Creates a Sta group key from a list of Sta URLs and whether to load balance across them.
        /// </summary>
        /// <param name="staUrls">The list of Sta URLs.</param>
        /// <param name="useLoadBalancing">Whether to use load balancing.</param>
        /// <returns>A string key.</returns>
        private string CreateStaGroupKey(IEnumerable<string> staUrls, bool useLoadBalancing)
        {
            var sb = new StringBuilder();
            // The prefix keeps load-balanced and failover groups with the same URLs from sharing a
            // cached client.
            sb.Append(useLoadBalancing ? @"LB" : @"FO");
            foreach (var url in staUrls)
            {
                sb.Append(@":");
                sb.Append(url);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Creates a Sta client.
        /// </summary>
        /// <param name="staUrls">The list of Sta URLs.</param>
        /// <param name="useLoadBalancing">Whether to use load balancing.</param>
        /// <returns>A Sta client.</returns>
        private IStaClient CreateStaClient(IEnumerable<string> staUrls, bool useLoadBalancing)
        {
            var staGroup = new STAGroup { UseLoadBalancing = useLoadBalancing };
            staGroup.StaURLs.AddRange(staUrls.Select(item => new STAElement { StaUrl = item }));

            var client = WingStaClientUtilities.GetWingStaClient(staGroup);
            return client;
        }

        /// <summary>
        /// Validates the alternate address.
        /// </summary>
        /// <param name="alternateAddress">The alternate addresss.</param>
        private void ValidateAlternateAddress(bool alternateAddress)
        {
            // Cannot be validated.
        }

        /// <summary>
        /// Validates the ICA or CGP address.
        /// </summary>
        /// <param name="customizedAddress">The customized address.</param>
        private void ValidateAddress(Address customizedAddress)
        {
            // handled in ConvertFromCustomizationContract
        }

        private void ValidateGatewaySupportsHdxRouting(GatewayData customizedResult)
        {
            // Null gateway means call home; it is let through because allowNullResult is set for
            // this point.
            if (customizedResult == null)
            {
                // Returning null to force a legacy callhome.
                return;
            }

            // This is the basic check, so it applies even when RunExtendedValidation is off.
            this.FailIf(!customizedResult.SupportsHdxRouting, "{0} The customized gateway specified in ModifyGateway must support HDX Routing", this.TracingPrefix);
        }

        /// <summary>
        /// Validates the gateway.
        /// </summary>
        /// <param name="customizedResult">The customized result.</param>
        private void ValidateGateway(GatewayData customizedResult)
        {
            if (customizedResult == null)
            {
                // Returning null to force a legacy callhome.
                return;
            }

            // The STA URL list must be checked first, because the filtering on the next line would
            // throw on a null list.
            this.FailIfNullOrEmpty(customizedResult.StaUrls, "{0} No Secure Ticket Authority URLs set", this.TracingPrefix);
            var invalidStas = customizedResult.StaUrls.Where(this.IsInvalidStaUri).ToArray();

            // All invalid URLs are collected before failing, so one error reports every offending
            // entry.
            if (invalidStas.Any())
            {
                this.Fail("{0} Invalid Secure Ticket Authority URLs specified: {1}", this.TracingPrefix, invalidStas.ToArrayString(","));
            }
        }

        private bool IsInvalidStaUri(string candidateUriString)
        {
            Uri uri;
            // Relative strings, empty strings and null strings all fail TryCreate and count as
            // invalid.
            if (!Uri.TryCreate(candidateUriString, UriKind.Absolute, out uri))
            {
                return true;
            }

            return !ValidStaUriSchemes.Contains(uri.Scheme);
        }
        #endregion
    }
}
