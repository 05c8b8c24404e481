using System.Reflection;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Property lookups on configuration objects.
    /// </summary>
    static class ReflectionHelper
    {
        /// <summary>
        /// The public instance property of that name, ignoring case, or null.
        /// </summary>
        internal static PropertyInfo GetPropertyInfo(object obj, string name)
        {
            return obj.GetType().GetProperty(name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
        }
    }
}
