using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// One match from a user search. UserGroupList has no default and is null unless set, so null
    /// and an empty list can both mean no groups. IsGroup defaults to false.
    /// </summary>
    public class SearchUserResult
    {
        /// <summary>
        /// The unique identity of this matched account (the SID)
        /// This identity can be used to further resolve the groups / orgs / permissions that a user has
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// The display name that can be displayed to UI.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The First Name that can be displayed to UI.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The Last Name that can be displayed to UI.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The Email returned from IDP.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The AccountName that can be displayed to UI. for example, SAMAccountname for AD, userName for Obrotro password
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// The user's domain name
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// True if the security principal is a group. Use PrincipalType property for definitive evaluation.
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// list of security identifiers representing a group or set of groups
        /// </summary>
        public List<string> UserGroupList { get; set; }

        /// <summary>
        /// Identity here is a slash-separated path ending in the SID, and UserGroupList holds group
        /// SIDs, so readers cannot assume Identity is a bare SID.
        /// </summary>
        internal static SearchUserResult Sample
        {
            get
            {
                return new SearchUserResult
                {
                  FirstName = @"Joe",
                  LastName = @"Admin",
                  AccountName = @"JoeA",
                  Email = @"joe.admin@acme.com",
                  DisplayName = @"Joe Admin",
                  DomainName = @"acme.com",
                  Identity = @"Acme/AD/acme.com/S-1-5-21-2952603266-2824518427-1969383326-1618",
                  IsGroup = false,
                    UserGroupList = new List<string>
                    {
                      @"S-1-5-21-2952603266-2824518427-1969383326-513"
                    }
                };
            }
        }
    }
}
