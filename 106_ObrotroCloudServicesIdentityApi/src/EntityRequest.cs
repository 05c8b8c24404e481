using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Base for enumeration requests. GroupCategory and GroupScope are strings holding enum member
    /// names and are only filled in when EnsureDefaults runs.
    /// </summary>
    public class EntityRequest
    {
        /// <summary>
        /// Directory provider, i.e. AD
        /// </summary>
        [Required]
        public string Provider { get; set; }

        public string GroupCategory { get; set; }

        public string GroupScope { get; set; }

        /// <summary>
        /// Admin account name or UPN, i.e. ADMIN@EXAMPLE.COM or EXAMPLE.COM\ADMIN
        /// </summary>
        public string Admin { get; set; }

        /// <summary>
        /// Protect Key for the admin account
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Optional DC name; directory server name, defaults to closest based on site
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Optional list of attributes
        /// </summary>
        public RequestEntityAttributes EntityAttributes { get; set; }

        /// <summary>
        /// Only null or empty values are replaced: GroupCategory becomes "Security" and GroupScope
        /// "All". A whitespace or unrecognised name is kept as given.
        /// </summary>
        public virtual void EnsureDefaults()
        {
            if (string.IsNullOrEmpty(GroupCategory))
            {
                // Qualified with Identity.Api because inside this class the string property
                // GroupCategory hides the enum type of the same name; the same holds for
                // GroupScope below.
                GroupCategory = Identity.Api.GroupCategory.Security.ToString(); 
            }
            if (string.IsNullOrEmpty(GroupScope))
            {
                GroupScope  = Identity.Api.GroupScope.All.ToString(); 
            }
        }

        /// <summary>
        /// Fields appear in declaration order and subclasses append their own text after this; a
        /// null EntityAttributes interpolates as empty text.
        /// </summary>
        public override string ToString()
        {
            var result = $"Provider='{Provider}";
            result += $"',GroupCategory='{GroupCategory}";
            result += $"',GroupScope='{GroupScope}";
            result += $"',Admin='{Admin}";
            result += $"',Key='{Key}";
            result += $"',Server='{Server}";
            result += $"}},EntityAttributes={{{EntityAttributes}}}";
            return result;
        }
        internal static EntityRequest Sample
        {
            get
            {
                return new EntityRequest
            {
                Provider = IdentityProvider.AD.ToString(),
                    GroupCategory = Identity.Api.GroupCategory.Security.ToString(),
                    GroupScope = Identity.Api.GroupScope.All.ToString(),
                    Admin = "",
                    Key = "",
                    Server = "",
                    EntityAttributes = RequestEntityAttributes.Sample
                };
            }
        }
    }
}
