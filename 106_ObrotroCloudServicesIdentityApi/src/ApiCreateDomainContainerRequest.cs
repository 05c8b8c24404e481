using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Name and Provider carry [Required], which under default DataAnnotations settings rejects
    /// null, empty and whitespace-only strings. Admin and AdminPasswordKey are optional here,
    /// unlike in the computer request.
    /// </summary>
    public class ApiCreateDomainContainerRequest
    {
        public ApiCreateDomainContainerRequest()
        {
            IsDemoContainer = false;
        }

        [Required]
        public string Name { get; set; } // required

        public bool IsDemoContainer { get; set; } // default false

        public string ParentContainer { get; set; } // Distinguished name of parent, default (empty/null) would be the directory base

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
        /// Protect Key for the admin account
        /// </summary>
        public string AdminPasswordKey { get; set; }

        /// <summary>
        /// No admin credentials are set, so this sample depends on Admin and AdminPasswordKey being
        /// optional for containers.
        /// </summary>
        internal static ApiCreateDomainContainerRequest Sample
        {
            get
            {
                return new ApiCreateDomainContainerRequest
                {
                    IsDemoContainer = false,
                    ParentContainer = @"CN=Containers,DC=example,DC=com",
                    Name = "TestContainer1",
                    Provider = "AD"
                };
            }
        }
    }
}
