using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Request to join or leave the groups
    /// </summary>
    public class UserGroupRequest
    {
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        [Required]
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets the groups identifiers.
        /// </summary>
        [Required]
        public IEnumerable<EntityIdentifierModel> GroupIdentifiers { get; set; }

        /// <summary>
        /// Gets the sample user group request
        /// </summary>
        public static UserGroupRequest Sample
        {
            get
            {
                // [Required] on GroupIdentifiers rejects only null, not an empty sequence. The
                // sample holds one identifier copied from EntityIdentifierModel's sample.
                return new UserGroupRequest()
                {
                    GroupIdentifiers = new EntityIdentifierModel[] { EntityIdentifierModel.Sample }
                };
            }
        }
    }
}
