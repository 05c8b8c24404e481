/*
 * Icon format targets, XP or Vista, passed to IImageCollection.GetIco.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public enum OperatingSystemIconFormat
    {
        XP,
        Vista
    }
}
