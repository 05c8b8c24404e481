/*
 * Validates Uri or string configuration values by passing their text to a UrlValidator. That
 * validator holds the allowed schemes and whether query strings and fragments may appear. A
 * missing value passes only when AllowMissing is set. Each failing result code listed in the
 * switch becomes a ConfigurationErrorsException naming the text.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Properties;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class UriValidator : ConfigurationValidatorBase
    {
        private readonly UrlValidator validator;

        public UriValidator(params string[] allowedSchemes)
        {
            // Constructed directly, the validator allows queries and fragments and rejects missing
            // values; UriValidatorAttribute overwrites all three flags with its own values.
            validator = new UrlValidator {AllowedSchemes = allowedSchemes};

            AllowQuery = true;
            AllowFragment = true;
            AllowMissing = false;
        }

        /// <summary>
        /// This is kept here rather than in UrlValidator because a missing value is handled before
        /// the URL check runs.
        /// </summary>
        public bool AllowMissing { get; set; }

        public bool AllowQuery 
        {
            get { return validator.AllowQueryString; }
            set { validator.AllowQueryString = value; } 
        }

        public bool AllowFragment 
        {
            get { return validator.AllowFragment; }
            set { validator.AllowFragment = value; } 
        }

        public override bool CanValidate(Type type)
        {
            return type == typeof(Uri) || type == typeof(string);
        }

        public override void Validate(object value)
        {
            var urlString = value as string;
            var uri = value as Uri;
            // A Uri leaves urlString null and a string leaves uri null, so this test holds for
            // null, for an empty string, and for a value of any other type.
            if ((null == uri) && string.IsNullOrEmpty(urlString))
            {
                if (AllowMissing) return;

                // A missing value throws ArgumentNullException, not ConfigurationErrorsException.
                throw new ArgumentNullException("value");
            }

            // OriginalString keeps the text as written in the configuration rather than a
            // normalized form.
            if (urlString == null) urlString = uri.OriginalString;

            var result = validator.Validate(urlString);
            // Result codes not listed here fall through without throwing.
            switch (result)
            {
                case UrlValidatorResultCode.Acceptable:
                    break;

                case UrlValidatorResultCode.IllegalHost:
                    throw new ConfigurationErrorsException(string.Format(Resources.InvalidUriHostFormat, urlString));

                case UrlValidatorResultCode.ContainsBadSyntax:
                    throw new ConfigurationErrorsException(string.Format(Resources.BadlyFormedUri, urlString));

                case UrlValidatorResultCode.BadScheme:
                    throw new ConfigurationErrorsException(string.Format(Resources.UnacceptableUriScheme, urlString));

                case UrlValidatorResultCode.DisallowedString:
                    throw new ConfigurationErrorsException(string.Format(Resources.UriQueryStringDisallowedFormat, urlString));

                case UrlValidatorResultCode.DisallowedFragment:
                    throw new ConfigurationErrorsException(string.Format(Resources.UriFragmentDisallowedFormat, urlString));
            }
        }
    }
}
