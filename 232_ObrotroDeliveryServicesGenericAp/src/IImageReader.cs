/*
 * Reads icon data from a location, letting the source accept substitute readers.
 */
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public interface IImageReader
    {
        IcoData ReadIcoData(string location);
    }
}
