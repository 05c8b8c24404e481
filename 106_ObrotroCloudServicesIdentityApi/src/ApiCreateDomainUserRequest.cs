using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Only Provider is [Required]. FirstName, LastName, PasswordKey, Admin and AdminPasswordKey
    /// get no default and stay null unless supplied.
    /// </summary>
    public class ApiCreateDomainUserRequest
    {
        /// <summary>
        /// Text fields start empty instead of null, so readers can skip null checks after
        /// construction unless a caller or deserializer assigns null later.
        /// </summary>
        public ApiCreateDomainUserRequest()
        {
            Container = "";
            AccountName = "";
            DisplayName = "";
            Email = "";
            AlternateEmail = "";
            UserPrincipalName = "";
            IsDemoUser = false;
        }

        /// <summary>
        /// Container name, based on the Provider namespace (for AD, this would be an OU as a distinguished name or CancicalName)
        /// </summary>
        public string Container { get; set; }

        /// <summary>
        /// If true, the AD account will be created with a demo flag.  Demo accounts may be rolled back after 24 hours.
        /// </summary>
        public bool IsDemoUser { get; set; }

        /// <summary>
        /// Account name or login name, maximum of 20 characters, i.e. mikey.mouse
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Display Name, maximum of 64 characters
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// First Name
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last Name
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Email, i.e. mikey.mouse@example.net
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Alternate Email, i.e. mikey.mouse@example.com
        /// </summary>
        public string AlternateEmail { get; set; }

        /// <summary>
        /// UserPrincipalName, as used by AD for the "user@domain" login syntax, i.e. mikey.mouse@example.net.  This
        /// may or may not be the same as Email.
        /// </summary>
        public string UserPrincipalName { get; set; }

        /// <summary>
        /// Protected Key for the new user password
        /// </summary>
        public string PasswordKey { get; set; }

        /// <summary>
        /// Directory provider, i.e. AD
        /// </summary>
        [Required]
        public string Provider { get; set; }

        /// <summary>
        /// Admin account name or UPN, i.e. ADMIN@EXAMPLE.COM or EXAMPLE.COM\ADMIN
        /// </summary>
        public string Admin { get; set; }

        /// <summary>
        /// Protected Key for the admin account
        /// </summary>
        public string AdminPasswordKey { get; set; }

        public static ApiCreateDomainUserRequest Sample
        {
            get
            {
                // UserPrincipalName and Email use different domains here, which shows the two need
                // not match. AlternateEmail is left at its empty-string default.
                return new ApiCreateDomainUserRequest
                {
                    Container = "CN=Users,DC=example,DC=com",
                    IsDemoUser = false,
                    AccountName = "MickeyMo",
                    DisplayName = "Mick Mouse",
                    FirstName = "Mickey",
                    LastName = "Mouse",
                    Email = "mikey.mouse@example.com",
                    UserPrincipalName = "mikeyMo@example.net",
                    PasswordKey = "5C40D28C3727AA12059FAA7473B63F",
                    Provider = "AD",
                    Admin = "Administrator",
                    AdminPasswordKey = "5C40D28C3727AA12059FAA7473B63F"
                };
            }
        }

    }
}
