/*
 * Extends Socks5Exception to record a destination string and port. It chooses between two
 * Socks5Localiser redirection messages depending on whether the error code equals
 * RULESET_PROHIBITS.
 */
namespace com.obrotro.sdk.security.exceptions
{
    using com.obrotro.sdk.security.socks;

    public class Socks5RedirectionException : Socks5Exception
    {
        private readonly string destinationUrl;
        private readonly int destinationPort;

        public Socks5RedirectionException(string destinationUrl, int destinationPort, int errorNumber) : base(errorNumber)
        {
            this.destinationUrl = destinationUrl;
            this.destinationPort = destinationPort;
        }

        public string getDestinationUrl()
        {
            return this.destinationUrl;
        }

        public int getDestinationPort()
        {
            return this.destinationPort;
        }

        public bool isPolicyViolation()
        {
            return getError() == RULESET_PROHIBITS;
        }

        /// <summary>
        /// Replaces the base message completely, so neither the wrapped exception's text nor the
        /// numeric code appears. ToString and getMessage inherit this choice.
        /// </summary>
        public override string getLocalizedMessage()
        {
            if (!isPolicyViolation())
            {
                return Socks5Localiser.GetSocks5FailedRedirectionMessage(getDestinationUrl(), getDestinationPort());
            }
            return Socks5Localiser.GetSocks5FailedRedirectionPolicyMessage(getDestinationUrl(), getDestinationPort());
        }
    }
}
