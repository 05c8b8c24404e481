using System;
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Validators
{
    /// <summary>
    /// Checks that a configured service address is a well-formed absolute URI; the scheme is left
    /// to the binding that is built from it.
    /// </summary>
    public class ServiceUriValidator : ConfigurationValidatorBase
    {
        public override bool CanValidate(Type type)
        {
            return type == typeof(Uri);
        }

        public override void Validate(object value)
        {
            var uri = value as Uri;
            if (uri == null)
            {
                throw new ConfigurationErrorsException(Resources.InvalidUri);
            }
            if (!uri.IsAbsoluteUri || !uri.IsWellFormedOriginalString())
            {
                throw new ConfigurationErrorsException(Resources.BadlyFormedServiceUri);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ServiceUriValidatorAttribute : ConfigurationValidatorAttribute
    {
        public ServiceUriValidatorAttribute()
            : base(typeof(ServiceUriValidator))
        {
        }
    }
}
