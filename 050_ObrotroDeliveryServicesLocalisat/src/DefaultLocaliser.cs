namespace Obrotro.DeliveryServices.Localisation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Localisation.Interfaces;

    /// <summary>
    /// Resolves keys against a fixed culture search order that is computed once at construction.
    /// Lookups never consult the current thread culture.
    /// </summary>
    public class DefaultLocaliser : ILocaliser
    {
        /// <summary>
        /// Tracer for logging messages
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly List<CultureInfo> desiredCultures;
        private readonly ILocalisedResourceProvider provider;

        /////////////
        // Constructors
        /////////////

        /// <summary>
        /// Construct a localiser factory with a set of locales to prefer
        /// </summary>
        /// <param name="resourceProvider">The provider for localised strings and the list of available cultures supported</param>
        /// <param name="locales">An enumerable of cultures to try to find translations for, in to attempt to find translations for, in order.</param>
        public DefaultLocaliser(ILocalisedResourceProvider resourceProvider, IEnumerable<CultureInfo> locales)
        {
            if (locales == null)
            {
                throw new ArgumentNullException("locales");
            }

            if (locales.Any(locale => locale == null))
            {
                throw new ArgumentException("locales");
            }

            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }

            this.provider = resourceProvider;
            // Example: ["fr-CA", "en-GB"] becomes fr-CA, fr, en-GB, en. The invariant culture is
            // never listed, so after these the provider falls back to its default files.
            desiredCultures = ConstructFullOrderedCultureList(locales);
        }

        /// <summary>
        /// Construct a localiser factory with a preferred locale. The default locale will be a parent culture of this culture
        /// </summary>
        /// <param name="resourceProvider">The provider for localised strings and the list of available cultures supported</param>
        /// <param name="locale">The culture to prefer.</param>
        public DefaultLocaliser(ILocalisedResourceProvider resourceProvider, CultureInfo locale)
        {
            if (locale == null)
            {
                throw new ArgumentNullException("locale");
            }

            this.provider = resourceProvider;
            desiredCultures = ConstructFullOrderedCultureList(new[] { locale });
        }

        /// <summary>
        /// A collection of all the locales supported
        /// </summary>
        public IEnumerable<CultureInfo> AvailableLocales
        {
            get
            {
                if (this.provider == null)
                {
                    return new CultureInfo[0];
                }

                return this.provider.AvailableLocales;
            }
        }

        /// <summary>
        /// Returns the key itself, never null, when no translation exists or formatting fails, so
        /// callers always get displayable text.
        /// </summary>
        public string GetString(string key, params object[] parameters)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            string localisedString;
            if (!this.provider.TryGetString(this.desiredCultures, key, out localisedString))
            {
                Tracer.WriteWarning("Failed to find localised string for key '{0}'", key);
                return key;
            }

            // Without parameters the string is returned verbatim, so literal braces in it need no
            // escaping.
            if (parameters == null || parameters.Length == 0)
            {
                return localisedString;
            }

            try
            {
                // A format item beyond the supplied arguments, such as "{1}" with one parameter,
                // throws FormatException and ends in returning the key.
                return String.Format(localisedString, parameters);
            }
            catch (FormatException fe)
            {
                Tracer.WriteError("Failed to format message for key '{0}' correctly, format string '{1}', {2} parameters: {3}", key, localisedString, parameters.Length, fe);
            }

            return key;
        }

        /////////////
        // Static Methods
        /////////////

        /// <summary>
        /// Construct an ordered list of unique Cultures ordering from the first culture listed in the locales configured, to back down to neutral cultures.
        /// </summary>
        /// <returns>A list of cultures to check for localised native resources.</returns>
        private static List<CultureInfo> ConstructFullOrderedCultureList(IEnumerable<CultureInfo> rawLocales)
        {
            // Each culture is expanded to itself and its parents before the next culture is
            // considered, so the first language family is exhausted before the second is tried.
            IEnumerable<CultureInfo> expandedLocales = rawLocales.SelectMany(LocaleUtilities.EnumerateCultureHierarchy);
            return RemoveDuplicatesPreservingFirstOccurance(expandedLocales);
        }

        /// <summary>
        /// Remove duplicate items returning the list with only the first occurance in place
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values"></param>
        /// <returns></returns>
        private static List<T> RemoveDuplicatesPreservingFirstOccurance<T>(IEnumerable<T> values)
        {
            List<T> uniqueList = new List<T>();

            foreach (T value in values)
            {
                // A culture reached twice keeps its first position. For example, ["en-GB",
                // "en-US"] gives en-GB, en, en-US, so "en" is tried before "en-US".
                if (!uniqueList.Contains(value))
                {
                    uniqueList.Add(value);
                }
            }

            return uniqueList;
        }
    }
}
