/*
 * Paging and filter options for listing forest agents: a continuation token, an optional page size
 * and a creation-date filter kept as text.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public sealed class ApiGetForestAgentsFilter
    {
        public string ContinuationToken { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset is distinct from asking for zero items.
        /// </summary>
        public int? Take { get; set; }
        /// <summary>
        /// Kept as a string; nothing here parses it.
        /// </summary>
        public string CreatedDate { get; set; }

        public static ApiGetForestAgentsFilter Sample
        {
            get
            {
                return new ApiGetForestAgentsFilter
                {
                    ContinuationToken = "123456789",
                    Take = 10,
                    CreatedDate = "2016-06-15T15:33:00"
                };
            }
        }
    }
}
