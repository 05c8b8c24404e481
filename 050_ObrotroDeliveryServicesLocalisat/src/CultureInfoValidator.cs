namespace Obrotro.DeliveryServices.Localisation
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;

    using Obrotro.DeliveryServices.Localisation.Properties;

    /// <summary>
    /// Supports checking of culture names. Validate method throws an exception for an invalid locale name
    /// </summary>
    public class CultureInfoValidator : ConfigurationValidatorBase
    {
        /// <summary>
        /// Only validates if the type is a string
        /// </summary>
        /// <param name="type">type being checked</param>
        /// <returns></returns>
        public override bool CanValidate(Type type)
        {
            // Values of any type other than string are left unvalidated.
            return type == typeof(string);
        }

        /// <summary>
        /// Checks to ensure the cultureInfo is valid.
        /// </summary>
        public override void Validate(object value)
        {
            // Null, empty and unrecognised culture names are all rejected
            string cultureName = value as string;
            if (string.IsNullOrEmpty(cultureName) || !IsValidCultureInfoString(cultureName))
            {                
                // A null value formats as an empty name in both the trace and the exception
                // message.
                Trace.TraceError("'{0}' is not a valid locale", cultureName);
                throw new ConfigurationErrorsException(string.Format(Resources.IllegalLocaleString, cultureName));
            }
        }

        /// <summary>
        /// Checks to see if we can create a CultureInfo from the value.
        /// </summary>
        /// <param name="value">The string being checked</param>
        /// <returns></returns>
        private static bool IsValidCultureInfoString(string value)
        {
            try
            {
                // Only construction is tested and the instance is discarded. A name accepted here
                // may still be cut to two parts by LocaleUtilities.GetCulture at lookup time.
                new CultureInfo(value);    
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
