/*
 * Describes a user after validation: identity, names, email and the groups the user belongs to.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiValidateUserResult
    {
        /// <summary>
        /// Free-form string; nothing in this class parses it.
        /// </summary>
        public string Identity { get; set; }

        public string AccountName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string DisplayName { get; set; }
        
        /// <summary>
        /// No initializer, so null unless set; the sample fills it with one group identifier
        /// string.
        /// </summary>
        public List<string> UserGroupList { get; set; }

        internal static ApiValidateUserResult Sample
        {
            get
            {
                return new ApiValidateUserResult
                {
                    FirstName = @"Joe",
                    LastName = @"Admin",
                    AccountName = @"JoeA",
                    Email = @"joe.admin@acme.com",
                    DisplayName = @"Joe Admin",

                    Identity = @"S-1-5-21-2952603266-2824518427-1969383326-1618",
                    UserGroupList = new List<string>
                    {
                      @"S-1-5-21-2952603266-2824518427-1969383326-513"
                    }
                };
            }
        }
    }
}
