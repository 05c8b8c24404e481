using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiCreateDomainGroupRequest
    {
        /// <summary>
        /// Category and scope default to Security and Global, so a request built through this
        /// constructor that leaves them out creates a global security group. Only Provider and Name
        /// are [Required]; Container, Admin and AdminPasswordKey may be null.
        /// </summary>
        public ApiCreateDomainGroupRequest()
        {
            GroupCategory = GroupCategory.Security;
            GroupScope = GroupScope.Global;
        }
        /// <summary>
        /// Directory provider, i.e. AD
        /// </summary>
        [Required]
        public string Provider { get; set; }

        /// <summary>
        /// Container CanonicalName or distinguished name, i.e. DC=EXAMPLE,DC=COM, CN=USERS,DC=EXAMPLE,DC=COM or mydomain/MyOU
        /// </summary>
        public string Container { get; set; }

        [Required]
        public string Name { get; set; }

        public GroupCategory GroupCategory { get; set; } // Security or Distribution - default is security

        public GroupScope GroupScope { get; set; } // global or universal - default is global

        /// <summary>
        /// Admin account name or UPN, i.e. ADMIN@EXAMPLE.COM or EXAMPLE.COM\ADMIN
        /// </summary>
        public string Admin { get; set; }

        /// <summary>
        /// Protected Key for the admin account
        /// </summary>
        public string AdminPasswordKey { get; set; }

        public static ApiCreateDomainGroupRequest Sample
        {
            get
            {
                return new ApiCreateDomainGroupRequest
                {
                    Provider = "AD",
                    Container = "CN=Users,DC=example,DC=com",
                    Name = "Group1",
                    GroupCategory = GroupCategory.Security,
                    GroupScope = GroupScope.Global,
                    Admin = @"Administrator",
                    AdminPasswordKey = @"5C40D28C3727AA12059FAA7473B63F"
                };
            }
        }
    }
}
