/*
 * Result of a token exchange: the principal, the issued token and its lifetime.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiTokenExchangeResult
    {
        public string Principal { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Plain int whose unit is not fixed by this class; the sample uses 3600.
        /// </summary>
        public int ExpiresIn { get; set; }

        internal static ApiTokenExchangeResult Sample
        {
            get
            {
                return new ApiTokenExchangeResult
                {
                    Principal = "user@domain.com",
                    Token = "<cws_token>",
                    ExpiresIn = 3600
                };
            }
        }
    }
}
