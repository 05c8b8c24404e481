using System;
using System.Configuration;
using System.Linq;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Accepts a string only when it is one of the allowed values; a missing (null) value passes.
    /// </summary>
    public class AllowedStringsValidator : ConfigurationValidatorBase
    {
        private readonly string[] allowedStrings;

        public AllowedStringsValidator(params string[] allowedStrings)
        {
            this.allowedStrings = allowedStrings ?? new string[0];
            CaseSensitive = true;
        }

        public bool CaseSensitive { get; set; }

        public override bool CanValidate(Type type)
        {
            return type == typeof(string);
        }

        public override void Validate(object value)
        {
            var text = value as string;
            if (text == null)
            {
                return;
            }

            var comparison = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (!allowedStrings.Any(allowed => string.Equals(allowed, text, comparison)))
            {
                throw new ArgumentException(string.Format("The value '{0}' is not one of: {1}.", text, string.Join(", ", allowedStrings)));
            }
        }
    }
}
