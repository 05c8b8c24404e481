/*
 * Subnet record layered on AdBaseCoreObject, adding only a free-text location.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiGetSiteSubnet : AdBaseCoreObject
    {
        public string Location { get; set; }
    }
}
