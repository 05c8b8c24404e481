/*
 * The contract for factories that ObjectFactory creates by type name and asks to build an object
 * from a configuration element.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Interfaces
{
    public interface IConfiguredObjectFactory
    {
        object CreateObject(ConfigurationElement element);
    }
}
