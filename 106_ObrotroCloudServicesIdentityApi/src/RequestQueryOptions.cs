/*
 * Adds a search type and a group category and scope, the last two held as strings, to the filter
 * options. EnsureUsersSearchDefaults fills only blank group fields, so values a caller has already
 * set are kept.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.Identity.Api
{
    public sealed class RequestQueryOptions : FilterOptions
    {
        public SearchType? SearchType { get; set; }

        [Sanitize]
        [ShortString]
        public string GroupCategory { get; set; }

        [Sanitize]
        [ShortString]
        public string GroupScope { get; set; }

        public override string ToString()
        {
            // If SearchType has no value, this writes the literal text "searchType=null", while an
            // unset GroupCategory writes just "groupCategory=".
            return $"filter={Filter ?? string.Empty}" +
                $"&skip={Skip}&take={Take}" +
                $"&container={Container ?? string.Empty}" +
                $"&recursive={Recursive}&searchType={(SearchType.HasValue ? SearchType.ToString() : "null")}" +
                $"&groupCategory={GroupCategory ?? string.Empty}&groupScope={GroupScope ?? string.Empty}";
        }

        internal static RequestQueryOptions Sample
        {
            get
            {
                // Builds FilterOptions.Sample anew on every read and copies it field by field,
                // then adds UserSearch. Both group fields stay null.
                return new RequestQueryOptions()
                {
                    Filter = FilterOptions.Sample.Filter,
                    Skip = FilterOptions.Sample.Skip,
                    Take = FilterOptions.Sample.Take,
                    Container = FilterOptions.Sample.Container,
                    Recursive = FilterOptions.Sample.Recursive,
                    SearchType = Api.SearchType.UserSearch
                };
            }
        }

        /// <summary>
        /// Null and empty both count as unset. GroupCategory becomes "Security" and GroupScope
        /// becomes "All", taken from the enum names.
        /// </summary>
        public void EnsureUsersSearchDefaults()
        {
            if (string.IsNullOrEmpty(GroupCategory))
            {
                GroupCategory = Api.GroupCategory.Security.ToString();
            }
            if (string.IsNullOrEmpty(GroupScope))
            {
                GroupScope = Api.GroupScope.All.ToString();
            }
        }
    }
}
