/*
 * Result of a password reset, holding a success flag and error text.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Unlike ApiGenericResult there is no constructor, so a new instance reads as unsuccessful
    /// with null ErrorDetails.
    /// </summary>
    public class ApiResetPasswordResult
    {
        public bool IsSuccessful { get; set; }

        public string ErrorDetails { get; set; }

        internal static ApiResetPasswordResult Sample
        {
            get
            {
                return new ApiResetPasswordResult
                {
                    IsSuccessful = true,
                    ErrorDetails = null
                };
            }
        }
    }
}
