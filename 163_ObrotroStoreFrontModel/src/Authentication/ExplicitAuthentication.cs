namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     The Authentication service settings for Explicit Authentication
    /// </summary>
    public class ExplicitAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        ///     Gets or sets the name of the account manager factory.
        /// </summary>
        public string AccountManagerFactoryName { get; set; }

        /// <summary>
        ///     Gets or sets the name of the conversation factory.
        /// </summary>
        public string ConversationFactoryName { get; set; }

        /// <summary>
        ///     Gets or sets the name of the claims factory.
        /// </summary>
        public string ClaimsFactoryName { get; set; }

        #region IConfigObject Members

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // These three factory names are the whole state of this object. All are strings, so
            // assigning them gives a copy that shares nothing editable. A property added later
            // must be added here too.
            return new ExplicitAuthentication
                       {
                           AccountManagerFactoryName = AccountManagerFactoryName,
                           ClaimsFactoryName = ClaimsFactoryName,
                           ConversationFactoryName = ConversationFactoryName
                       };
        }

        #endregion
    }
}
