using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public sealed class MachineNameValidatorAttribute : ConfigurationValidatorAttribute
    {
        public MachineNameValidatorAttribute()
            : base(typeof(MachineNameValidator))
        {
        }
    }
}
