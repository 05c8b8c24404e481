using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Stores
{
    /// <summary>
    /// The service ref that names a site's service in the roaming records: the IIS site id, an
    /// underscore and the virtual path with its slashes as underscores ("1__Obrotro_Store").
    /// </summary>
    public static class IISSiteDetailsExtensions
    {
        public static string GetServiceRef(this IISSiteDetails siteDetails)
        {
            return siteDetails.Id + "_" + siteDetails.VirtualPath.Replace('/', '_');
        }
    }
}
