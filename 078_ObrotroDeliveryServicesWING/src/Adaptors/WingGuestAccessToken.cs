using com.obrotro.authentication;
using com.obrotro.authentication.tokens;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents a guest access token
    /// </summary>
    public class WingGuestAccessToken : WingAccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WingGuestAccessToken"/> class
        /// </summary>
        public WingGuestAccessToken()
            : base(new GuestToken())
        {
        }
    }
}
