/*
 * Chooses the wrapper class from the object's runtime type. ConfigurationElementCollection and
 * ConfigurationSection both derive from ConfigurationElement, so they are tested before the
 * general element case. If that order were reversed, they would get the plain element wrapper.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    /// <summary>
    /// Creates IItemWrappers for the given object.
    /// </summary>
    public static class ItemWrapperFactory
    {
        public static IItemWrapper Create(object obj, string name)
        {
            if (obj is ConfigurationElementCollection)
            {
                return new ConfigurationElementCollectionWrapper(obj as ConfigurationElementCollection, name);
            }
            if (obj is ConfigurationSection)
            {
                return new ConfigurationSectionWrapper(obj as ConfigurationSection, name);
            }
            if (obj is ConfigurationSectionGroup)
            {
                return new ConfigurationSectionGroupWrapper(obj as ConfigurationSectionGroup, name);
            }
            if (obj is ConfigurationElement)
            {
                return new ConfigurationElementWrapper(obj as ConfigurationElement, name);
            }
            // A null object matches none of the is-tests above and also ends up here.
            return new ObjectWrapper(obj, name);
        }
    }
}
