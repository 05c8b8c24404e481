/*
 * The attribute form of UriValidator copies its constructor's schemes and its three flags into a
 * new validator each time ValidatorInstance is read.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple=false)]
    public sealed class UriValidatorAttribute : ConfigurationValidatorAttribute
    {
        private readonly string[] allowedSchemes;

        public UriValidatorAttribute(params string[] schemesToAllow)
            : base(typeof(UriValidator))
        {
            allowedSchemes = schemesToAllow;
        }

        /// <summary>
        /// These flags are false unless set on the attribute, so a property marked with it rejects
        /// query strings and fragments by default, unlike a UriValidator constructed directly.
        /// </summary>
        public bool AllowQuery { get; set; }
        public bool AllowFragment { get; set; }
        public bool AllowMissing { get; set; }

        public override ConfigurationValidatorBase ValidatorInstance
        {
            get 
            {
                var validator = new UriValidator(allowedSchemes)
                {
                    AllowQuery = AllowQuery,
                    AllowFragment = AllowFragment,
                    AllowMissing = AllowMissing,
                };
                return validator;
            }
        }
    }
}
