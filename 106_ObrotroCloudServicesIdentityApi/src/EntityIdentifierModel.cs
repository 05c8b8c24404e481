namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// EntityIdentifier Model
    /// </summary>
    public class EntityIdentifierModel
    {
        /// <summary>
        /// Gets or sets the identifier of the entity.
        /// </summary>
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier type.
        /// </summary>
        public IdentifierType EntityIdType { get; set; }

        /// <summary>
        /// Gets a sample entity identifier.
        /// </summary>
        internal static EntityIdentifierModel Sample
        {
            get
            {
                // An omitted EntityIdType becomes Name, the enum's zero value. The sample pairs
                // Guid with a hyphenated GUID string.
                return new EntityIdentifierModel()
                {
                    EntityIdType = IdentifierType.Guid,
                    EntityId = "185633b4-b5da-4a8f-94ac-23f94e057345"
                };
            }
        }
    }
}
