/*
 * Marks a configuration property so that the configuration system checks its value with
 * PathNameValidator.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple=false)]
    public sealed class PathNamePropertyAttribute : ConfigurationValidatorAttribute
    {
        public PathNamePropertyAttribute()
            : base(typeof(PathNameValidator))
        {}
    }
}
