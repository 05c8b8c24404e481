namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Generic groups results
    /// </summary>
    public class UserGroupsResult : ApiGenericResult
    {
        /// <summary>
        /// Gets or sets the group identifier.
        /// </summary>
        public EntityIdentifierModel GroupIdentifier { get; set; }

        /// <summary>
        /// Gets the sample user group results
        /// </summary>
        internal static UserGroupsResult Sample
        {
            get
            {
                // One result is returned per group, and GroupIdentifier ties this outcome to its
                // group. The success flag and error details come from the base class sample.
                return new UserGroupsResult()
                {
                    GroupIdentifier = new EntityIdentifierModel()
                    {
                        EntityId = EntityIdentifierModel.Sample.EntityId,
                        EntityIdType = EntityIdentifierModel.Sample.EntityIdType
                    },
                    IsSuccessful = ApiGenericResult.Sample.IsSuccessful,
                    ErrorDetails = ApiGenericResult.Sample.ErrorDetails
                };
            }
        }
    }
}
