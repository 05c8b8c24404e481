/*
 * Colour depth choices for launch, Bpp4 (value 0) through Bpp24 (value 3).
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public enum ColorDepth
    {
        Bpp4,
        Bpp8,
        Bpp16,
        Bpp24
    }
}
