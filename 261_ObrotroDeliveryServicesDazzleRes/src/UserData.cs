/*
 * Identifies a user by a user id plus optional friendly and alternate ids, all serialized as
 * DataContract members.
 */
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    [DataContract]
    public class UserData
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string FriendlyId { get; set; }
        [DataMember]
        public string AlternateId { get; set; }

        /// <summary>
        /// The constructor does no validation, so UserId may be null, and the two optional ids
        /// default to null.
        /// </summary>
        public UserData(string userId, string friendlyId = null, string alternateId = null)
        {
            UserId = userId;
            FriendlyId = friendlyId;
            AlternateId = alternateId;
        }

        public override string ToString()
        {
            // Null ids print as empty text, e.g. "User ID: u1, Friendly ID: , Alternate ID: ".
            return "User ID: " + UserId + ", Friendly ID: " + FriendlyId + ", Alternate ID: " + AlternateId;
        }
    }
}
