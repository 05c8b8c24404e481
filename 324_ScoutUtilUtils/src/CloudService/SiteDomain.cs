/*
 * Holds a forest name and a domain name as two strings.
 */
namespace ScoutUtil.Utils.CloudService
{
    public class SiteDomain
    {
        public string ForestName { get; set; }
        public string DomainName { get; set; }
    }
}
