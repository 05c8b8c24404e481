/*
 * Carries the paging and filtering values of a directory query. The constructor seeds every value
 * from QueryOptionDefaults, so an unset option still has a value, and ToString joins them into a
 * query-string form.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.Identity.Api
{
    public class FilterOptions
    {
        public FilterOptions()
        {
            Filter = QueryOptionDefaults.Filter;
            Skip = QueryOptionDefaults.Skip;
            Take = QueryOptionDefaults.Take;
            Recursive = QueryOptionDefaults.Recursive;
            Container = QueryOptionDefaults.Container;
        }

        /// <summary>
        /// Both string options carry the Sanitize and ShortString attributes from the ApiModels
        /// library.
        /// </summary>
        [Sanitize][ShortString]
        public string Filter { get; set; }

        [Sanitize][ShortString]
        public string Container { get; set; }

        /// <summary>
        /// Skip, Take and Recursive are nullable, so a caller can clear a default.
        /// </summary>
        public int? Skip { get; set; }

        public int? Take { get; set; }

        public bool? Recursive { get; set; }

        /// <summary>
        /// A null value prints as empty. For example, Take = null gives "take=".
        /// </summary>
        public override string ToString()
        {
            return $"filter={Filter}&skip={Skip}&take={Take}&container={Container}" +
                $"&recursive={Recursive}";
        }

        public static FilterOptions Sample
        {
            get
            {
                return new FilterOptions()
                {
                    Filter = "sw adm",
                    Skip = 0,
                    Take = 10,
                    Container = "OU=MyUsers,DC=example,DC=com",
                    Recursive = true
                };
            }
        }
    }
}
