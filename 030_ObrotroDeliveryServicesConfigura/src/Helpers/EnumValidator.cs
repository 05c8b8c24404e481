using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Accepts a member of the given enum, or a string that names one (case-sensitive); a missing
    /// (null or empty) string passes.
    /// </summary>
    public class EnumValidator : ConfigurationValidatorBase
    {
        private readonly Type enumType;

        public EnumValidator(Type enumType)
        {
            this.enumType = enumType;
        }

        public override bool CanValidate(Type type)
        {
            return type == typeof(string) || type == enumType;
        }

        public override void Validate(object value)
        {
            var text = value as string;
            if (value == null || text == string.Empty)
            {
                return;
            }

            if (!Enum.IsDefined(enumType, value))
            {
                throw new ArgumentException(string.Format("The value '{0}' is not one of: {1}.", value, string.Join(", ", Enum.GetNames(enumType))));
            }
        }
    }
}
