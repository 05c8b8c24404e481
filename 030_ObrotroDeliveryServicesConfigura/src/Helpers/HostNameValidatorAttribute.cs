using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public sealed class HostNameValidatorAttribute : ConfigurationValidatorAttribute
    {
        public HostNameValidatorAttribute()
            : base(typeof(HostNameValidator))
        {
        }
    }
}
