/*
 * Request for reading a group's members, carrying a membership type and query options on top of
 * the EntityRequest fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    public sealed class EntityGroupMembersRequest : EntityRequest
    {
        [Required]
        public GroupMembershipType MembershipType { get; set; } 

        /// <summary>
        /// EnsureDefaults is not overridden here, so the inherited version leaves QueryOptions null
        /// unless the caller sets it.
        /// </summary>
        public FilterOptions QueryOptions { get; set; }

        public override string ToString()
        {
            // Same layout as the enumeration request: base text, then the QueryOptions text, which
            // is empty when null.
            return base.ToString() + "',QueryOptions={" + QueryOptions;
        }

        /// <summary>
        /// MembershipType is not set here, so the sample holds the enum's default value.
        /// </summary>
        internal static EntityGroupMembersRequest Sample
        {
            get
            {
                return new EntityGroupMembersRequest
                {
                    Provider = EntityRequest.Sample.Provider,
                    Admin = EntityRequest.Sample.Admin,
                    Key = EntityRequest.Sample.Key,
                    Server = EntityRequest.Sample.Server,
                    QueryOptions = new FilterOptions(),
                    EntityAttributes = EntityRequest.Sample.EntityAttributes
                };
            }
        }
    }
}
