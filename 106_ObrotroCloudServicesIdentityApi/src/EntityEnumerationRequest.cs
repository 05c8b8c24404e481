/*
 * Request for enumerating directory entities: it adds query options to the shared EntityRequest
 * fields and fills defaults before use.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public sealed class EntityEnumerationRequest : EntityRequest
    {
        public FilterOptions QueryOptions { get; set; }
        
        /// <summary>
        /// Fills QueryOptions with a new RequestQueryOptions only when null, then lets the base
        /// fill GroupCategory and GroupScope; an existing QueryOptions is kept.
        /// </summary>
        public override void EnsureDefaults()
        {
            QueryOptions = QueryOptions ?? new RequestQueryOptions();
            base.EnsureDefaults();
        }

        /// <summary>
        /// Appends to the base text, which ends in the EntityAttributes block; a null QueryOptions
        /// adds nothing after "QueryOptions={".
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + "',QueryOptions={" + QueryOptions;
        }

        /// <summary>
        /// Copies the shared fields from EntityRequest.Sample, building a fresh base sample for
        /// each field.
        /// </summary>
        internal static EntityEnumerationRequest Sample
        {
            get
            {
                return new EntityEnumerationRequest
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
