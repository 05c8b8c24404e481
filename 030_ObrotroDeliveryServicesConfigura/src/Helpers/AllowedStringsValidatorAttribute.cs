using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AllowedStringsValidatorAttribute : ConfigurationValidatorAttribute
    {
        private readonly string[] allowedStrings;

        public AllowedStringsValidatorAttribute(params string[] allowedStrings)
            : base(typeof(AllowedStringsValidator))
        {
            this.allowedStrings = allowedStrings;
        }

        public bool CaseSensitive { get; set; } = true;

        public override ConfigurationValidatorBase ValidatorInstance
        {
            get { return new AllowedStringsValidator(allowedStrings) { CaseSensitive = CaseSensitive }; }
        }
    }
}
