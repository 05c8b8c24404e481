namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFront.Model.WindowsServices.Common;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The form protocol delegated directory settings.
    /// </summary>
    public class DelegatedDirectorySettings : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedDirectorySettings"/> class.
        /// </summary>
        public DelegatedDirectorySettings()
        {
            // RequiredProperties has a private setter, so this list is created only here or in
            // Clone. Clone relies on it being non-null.
            RequiredProperties = new RequiredProperties();
        }

        /// <summary>
        /// Gets the required properties.
        /// </summary>
        public RequiredProperties RequiredProperties { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DelegatedDirectorySettings"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the client endpoint.
        /// </summary>
        public ClientEndpoint ClientEndpoint { get; set; }

        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // The initializer can set RequiredProperties despite its private setter because this
            // runs inside the class. The list is copied; ClientEndpoint is assigned as it stands.
            DelegatedDirectorySettings clone = new DelegatedDirectorySettings { RequiredProperties = RequiredProperties.Clone(), ClientEndpoint = ClientEndpoint , Enabled = Enabled};
            return clone;
        }

        #endregion
    }
}
