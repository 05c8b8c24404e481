/*
 * Contract taking an ICA file as a string and returning a signed string.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public interface IIcaFileSigner
    {
        string Sign(string icaFile);
    }
}
