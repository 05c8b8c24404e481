using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EnumValidatorAttribute : ConfigurationValidatorAttribute
    {
        private readonly Type enumType;

        public EnumValidatorAttribute(Type enumType)
            : base(typeof(EnumValidator))
        {
            this.enumType = enumType;
        }

        public override ConfigurationValidatorBase ValidatorInstance
        {
            get { return new EnumValidator(enumType); }
        }
    }
}
