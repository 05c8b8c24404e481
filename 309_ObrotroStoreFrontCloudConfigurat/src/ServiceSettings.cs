/*
 * A stateless settings model implementing IConfigObject, whose Clone returns a new empty instance.
 */
namespace Obrotro.StoreFront.Cloud.ConfigurationSync.Model
{
    public class ServiceSettings :
        Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject
    {

        public Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject
            Clone()
        {
            // No state is copied because the class declares no fields.
            return new ServiceSettings();
        }

    }


}
