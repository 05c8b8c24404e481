/*
 * Launch result carrying a single RadFile string, which defaults to null.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class RadeLaunchSuccessful : LaunchResult
    {
        public string RadFile { get; set; }
    }
}
