/*
 * Wraps the matches of a user search as a list of SearchUserResult entries.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiSearchUsersResult
    {
        /// <summary>
        /// Public field initialised to an empty list, so a fresh result has no matches rather than
        /// null until someone reassigns it.
        /// </summary>
        public List<SearchUserResult> Results = new List<SearchUserResult>();

        internal static ApiSearchUsersResult Sample
        {
            get
            {
                // Replaces the initial empty list with a one-entry list; that entry leaves
                // FirstName, LastName and DomainName null and has an empty group list.
                return new ApiSearchUsersResult
                {
                    Results = new List<SearchUserResult>
                    {
                        new SearchUserResult
                        {
                             Identity = @"S-1-5-21-851536754-1507850476-1119437355-4106",
                             DisplayName = @"Jordan Ellis",
                             Email = @"jordan.ellis@example.com",
                             AccountName = @"jordan.ellis",
                             IsGroup = false,
                             UserGroupList = new List<string>{}
                        }
                    }
                };

            }
        }
    }
}
