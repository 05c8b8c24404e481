namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model
{
    /// <summary>
    /// UsernamePassword is a DTO (Data Transfer Object) used for describing the content of an explicit authentication
    /// request.
    /// 
    /// It drives the JSON parsing for User USER + PASSWORD authentication
    /// 
    /// An example of the (simplest) Request is:
    /// 
    /// {
    ///	"username": "BLIMEY\\User1",
    ///	"password": "User1Password"
    ///  }
    /// 
    /// The Optional SearchGC (default false) is typically required when using the short netbios domain name for the user 
    /// eg: "BLIMEY\\User2",
    /// </summary>
    public class UsernamePasswordRequest
    {
        public string Username { get; private set; }
        public string Password { get; private set; }
        public bool SearchGC { get; private set; }

        /// <summary>
        /// The username must be non-null and non-empty. Only username is passed to the null check
        /// on the next line, so password is not itself checked there.
        /// </summary>
        public UsernamePasswordRequest(string username, string password, bool searchGC)
        {
            ThrowOnNullOrEmptyParam("username", username);
            ThrowOnNullParam("password", username);

            Username = username;
            Password = password;
            SearchGC = searchGC;
        }

        protected static void ThrowOnNullParam(string name, string value)
        {
            if (value == null) throw new System.ArgumentNullException(name);
        }

        protected static void ThrowOnNullOrEmptyParam(string name, string value)
        {
            if (value == null) throw new System.ArgumentNullException(name);
            // An empty string also raises ArgumentNullException, with a message, rather than
            // ArgumentException.
            if (value.Length == 0) throw new System.ArgumentNullException(name, "The param is an empty string.");
        }

    }
}   
