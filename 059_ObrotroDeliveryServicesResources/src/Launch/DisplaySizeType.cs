/*
 * Display sizing modes for launch; Absolute is value 0 and so the default.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public enum DisplaySizeType
    {
        Absolute,
        Percentage,
        FullScreen,
        Seamless
    }
}
