using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Stricter than the other create requests: PasswordKey, Admin and AdminPasswordKey are all
    /// [Required] along with Name and Provider.
    /// </summary>
    public class ApiCreateDomainComputerRequest
    {
        public ApiCreateDomainComputerRequest()
        {
            // Container starts empty rather than null, so readers need no null check after
            // construction unless a caller assigns null.
            Container = "";
        }
        public string Container { get; set; } // Distinguished name of parent, default (empty/null) would be the directory base

        [Required]
        public string Name { get; set; } // required

        /// <summary>
        /// Computer login name, for instance MYCOMPUTER$
        /// </summary>
        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string DnsHostName { get; set; }

        /// <summary>
        /// No default is set, so this may be null as well as empty.
        /// </summary>
        public IEnumerable<string> ServicePrincipalNames { get; set; }

        /// <summary>
        /// Protect Key for the new computer password
        /// </summary>
        [Required]
        public string PasswordKey { get; set; }  // required

        /// <summary>
        /// Directory provider, i.e. AD
        /// </summary>
        [Required]
        public string Provider { get; set; }

        /// <summary>
        /// Admin account name or UPN, i.e. ADMIN@EXAMPLE.COM or EXAMPLE.COM\ADMIN
        /// </summary>
        [Required]
        public string Admin { get; set; }

        /// <summary>
        /// Protect Key for the admin account
        /// </summary>
        [Required]
        public string AdminPasswordKey { get; set; }


        /// <summary>
        /// AccountName and DisplayName end in "$", the computer login form described on
        /// AccountName, while Name is the same text without it.
        /// </summary>
        internal static ApiCreateDomainComputerRequest Sample
        {
            get
            {
                return new ApiCreateDomainComputerRequest
                {
                    Container = @"CN=Computers,DC=example,DC=com",
                    Name = "TestComputer1",
                    DisplayName = "TestComputer1$",
                    DnsHostName = "TestComputer1.example.com",
                    ServicePrincipalNames = new List<string> { @"TERMSRV/TestComputer1", @"TERMSRV/TestComputer1.example.com" },
                    AccountName = "TestComputer1$",
                    PasswordKey = @"E7D2C594380F7C650963A538F1F421",
                    Provider = "AD",
                    Admin = @"Administrator",
                    AdminPasswordKey = @"5C40D28C3727AA12059FAA7473B63F"
                };
            }
        }

    }
}
