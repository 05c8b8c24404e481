/*
 * Starting values for each new FilterOptions: empty filter and container, skip 0, take 100,
 * recursive.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public static class QueryOptionDefaults
    {
        public const string Filter = "";
        public const int Skip = 0;
        public const int Take = 100;
        public const string Container = "";
        public const bool Recursive = true;
    }
}
