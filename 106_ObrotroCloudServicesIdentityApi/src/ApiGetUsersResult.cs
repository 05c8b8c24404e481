using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// One entry in a user listing, also used for groups: IsGroup, IsSecurityGroup, GroupScope and
    /// GroupCategory describe a group when IsGroup is true. Most property names equal strings
    /// listed under EntityProperties.ExpoUserV1, so renaming one here breaks that match with the
    /// catalogue. GroupScope is a string and can be null, while GroupCategory is an enum and always
    /// holds some value. Unset bool and int fields read as false and 0, the same as real values.
    /// </summary>
    public class ApiGetUsersResult : AdBaseObject
    {
        /// <summary>
        /// Account name, defaults to samAccountName
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// The user principal name (UPN).
        /// </summary>
        public string UserPrincipalName { get; set; }
        /// <summary>
        /// FirstName from user attributes
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// LastName from user attributes
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// DisplayName from user attributes
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// User's AD SID
        /// </summary>
        public string SecurityId { get; set; }

        /// <summary>
        /// Set to true if this principal is a group
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// Return AD Security Group - Global, Universal
        /// </summary>
        public string GroupScope { get; set; }
        /// <summary>
        /// If account is enabled
        /// If false, the acccount has been disabled in AD
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// If account locked out
        /// True will indicate that this account has been locked out by too many attempts.  An Admin must open this acccount to remove the lockout
        /// </summary>
        public bool IsAccountLocked { get; set; }
        /// <summary>
        /// True if this is a security group
        /// </summary>
        public bool IsSecurityGroup { get; set; }

        /// <summary>
        /// Returns whether this is a distribution or security group
        /// </summary>
        public GroupCategory GroupCategory { get; set; }
        /// <summary>
        /// Returns other security groups in which this user is a member
        /// </summary>
        public List<string> UserGroupList { get; set; }

        /// <summary>
        /// Days until password expiry at which time the password must be reset
        /// </summary>
        public int DaysUntilPasswordExpiry { get; set; }
        /// <summary>
        /// True if the password never expires for this user account
        /// </summary>
        public bool PasswordNeverExpires { get; set; }

        //"Contact" group
        /// <summary>
        /// Email address of the user account
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Street address as entered in the user's contact information, maybe empty
        /// </summary>
        public string StreetAddress { get; set; }
        /// <summary>
        /// City as entered in the user's contact information, maybe empty
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// State as entered in the user's contact information, maybe empty
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Country as entered in the user's contact information, maybe empty
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// Telephone number as entered in the user's contact information, maybe empty
        /// </summary>
        public string WorkPhone { get; set; }
        /// <summary>
        /// Home phone number as entered in the user's contact information, maybe empty
        /// </summary>
        public string HomePhone { get; set; }
        /// <summary>
        /// Mobile phone number as entered in the user's contact information, maybe empty
        /// </summary>
        public string MobilePhone { get; set; }

        public static ApiGetUsersResult Sample
        {
            get
            {
                // A plain user: IsGroup is false and GroupScope is null. DaysUntilPasswordExpiry
                // is -1 together with PasswordNeverExpires true, and the int allows negatives, so
                // check PasswordNeverExpires before trusting the day count. UserGroupList holds
                // group SIDs, not group names.
                return new ApiGetUsersResult
                {
                    AccountName = @"jordan.ellis",
                    UserPrincipalName = @"jordan.ellis@eng.example.com",
                    FirstName = @"Jordan",
                    LastName = @"Ellis",
                    DisplayName = @"Jordan Ellis",
                    SecurityId = @"S-1-5-21-2775241788-1984989486-1945496558-1108",
                    IsGroup = false,
                    GroupScope = null,
                    IsEnabled = true,
                    IsAccountLocked = false,
                    IsSecurityGroup = false,
                    GroupCategory = GroupCategory.Security,
                    UserGroupList = new List<string> { @"S-1-5-21-2775241788-1984989486-1945496558-513" },
                    DomainName = @"eng.example.com",
                    ForestName = @"example.com",
                    DaysUntilPasswordExpiry = -1,
                    PasswordNeverExpires = true,
                    Guid = new Guid("7d7aa75a-b406-4449-bf13-4061cfca3f36"),
                    Name = @"Jordan Ellis",
                    DistinguishedName = @"CN=Jordan Ellis,CN=Users,DC=eng,DC=example,DC=com",
                    CanonicalName = @"eng.example.com/MyUsers/Jordan Ellis",
                    Email = @"jordan.ellis@example.com",
                    StreetAddress = @"100 Main Street",
                    City = @"Anytown",
                    State = @"FL",
                    Country = @"US",
                    WorkPhone = @"954-555-0100",
                    HomePhone = @"954-555-1212",
                    MobilePhone = @"754-555-1212"
                };
            }
        }
    }
}
