namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    /// <summary>
    /// Ticket fragments details.
    /// </summary>
    public class OtherDetailTicketFragments
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OtherDetailTicketFragments" /> class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="domain">The domain.</param>
        public OtherDetailTicketFragments(string username, string password, string domain)
        {
            // Values are stored exactly as given, with no trimming or null checks. The private
            // setters keep them fixed after construction.
            Username = username;
            Password = password;
            Domain = domain;
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        public string Username { get; private set; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        public string Domain { get; private set; }
    }
}
