namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The Authentication service settings specific to the Netscaler authentication
    /// </summary>
    public class NetscalerAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetscalerAuthentication"/> class. 
        /// </summary> 
        public NetscalerAuthentication()
        {
            // Starts with an empty gateway collection so callers can use NetscalerGateways without
            // a null check. Clone fails if the property is later set to null.
            NetscalerGateways = new NetscalerGateways();
        }

        /// <summary>
        /// Gets or sets the credential validation mode.
        /// </summary>
        /// <value>The credential validation mode.</value>
        public CredentialValidationMode CredentialValidationMode { get; set; }

        /// <summary>
        /// Gets or sets the netscaler gateways.
        /// </summary>
        /// <value>The netscaler gateways.</value>
        public NetscalerGateways NetscalerGateways { get; set; }

        /// <summary>
        /// Gets or sets the name of the claims factory.
        /// </summary>
        /// <value>The name of the claims factory.</value>
        public string ClaimsFactoryName { get; set; }

        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // Gateways are cloned one by one, each with its own members and endpoints. The
            // validation mode and the factory name are assigned as they stand.
            return new NetscalerAuthentication { NetscalerGateways = NetscalerGateways.Clone(), CredentialValidationMode = CredentialValidationMode, ClaimsFactoryName = ClaimsFactoryName };
        }
        #endregion
    }
}
