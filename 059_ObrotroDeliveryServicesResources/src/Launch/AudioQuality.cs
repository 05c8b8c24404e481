/*
 * Audio quality levels for launch, from Off (0) to High (3).
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public enum AudioQuality
    {
        Off,
        Low,
        Medium,
        High
    }
}
