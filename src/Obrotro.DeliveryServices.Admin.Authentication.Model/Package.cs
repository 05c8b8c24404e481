// Stand-in for the admin authentication model's Package: a feature package that can be deployed.
namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class Package
    {
        public string FeatureClassId { get; set; }
    }
}
