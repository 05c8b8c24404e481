namespace Obrotro.Web.AuthControllers.Controllers
{
    /// <summary>
    /// One entry of the sign-in method list: the method name and its application-relative login
    /// URL.
    /// </summary>
    public class AuthMethodsViewModel
    {
        /// <summary>
        /// Holds the AuthenticationMethod value as a string, and is also used to de-duplicate
        /// entries.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URL string for the specified authentication method protocol.
        /// </summary>
        public string Url
        {
            get;
            set;
        }
    }
}
