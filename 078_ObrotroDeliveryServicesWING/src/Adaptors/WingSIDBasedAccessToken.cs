using com.obrotro.authentication.tokens;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents token that have a user and group SIDs, common across WingSIDToken and WingUDPToken
    /// </summary>
    public class WingSIDBasedAccessToken : WingAccessToken
    {
        /// <summary>
        /// Internally created object, set up only valid SIDBasedAccessToken tokens
        /// </summary>
        internal WingSIDBasedAccessToken(SIDBasedToken token) 
            : base(token)
        {
        }

        /// <summary>
        /// Gets or sets the groups SIDs for the token, will be a list of groups 
        /// the user is in
        /// </summary>
        public string[] GroupSIDs
        {
            // The get and set both go to the wrapped token, so assigning a value changes the
            // shared underlying token.
            get { return this.SIDBasedToken.GroupSids; }
            set { this.SIDBasedToken.GroupSids = value; }
        }

        /// <summary>
        /// Gets or sets the users SID
        /// </summary>
        public string UserSID
        {
            get { return this.SIDBasedToken.UserSid; }
            set { this.SIDBasedToken.UserSid = value; }
        }

        /// <summary>
        /// Gets the UserIdentity
        /// </summary>
        public string UserIdentity
        {
            // Read-only here, unlike the two SIDs above.
            get { return this.SIDBasedToken.UserIdentity; }
        }

        /// <summary>
        /// Gets the SIDBasedToken
        /// </summary>
        protected SIDBasedToken SIDBasedToken => this.Token as SIDBasedToken;
    }
}
