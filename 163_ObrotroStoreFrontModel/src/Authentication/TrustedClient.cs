namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     The Trusted client class
    /// </summary>
    public class TrustedClient : IConfigObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrustedClient"/> class. 
        /// </summary>
        /// <param name="clientId">The client id.</param>
        public TrustedClient(string clientId)
        {
            // ClientId has a private setter, so it is fixed after construction. Only Passphrase
            // can change afterwards.
            ClientId = clientId;
        }
        
        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        public string ClientId { get; private set; }

        /// <summary>
        /// Gets or sets the passphrase.
        /// </summary>
        public string Passphrase { get; set; }

        #region interface IConfigObject

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public TrustedClient Clone()
        {
            // ClientId goes through the constructor. The passphrase string is carried over into
            // the new client.
            return new TrustedClient(ClientId) { Passphrase = this.Passphrase };
        }
        #endregion
    }
}
