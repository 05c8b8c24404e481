namespace Obrotro.DeliveryServices.Localisation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Localisation.Interfaces;

    /// <summary>
    /// Manages a series of Localisation providers selected by the prefix of the requested key
    /// </summary>
    public class PrefixedLocalisedResourceProvider : ILocalisedResourceProvider
    {
        /// <summary>
        /// Tracer for logging messages
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        
        /// <summary>
        /// All the strings that we support as prefixes must not contain this character
        /// </summary>
        private static readonly char[] PrefixSeparator = new[] { ':' };

        /// <summary>
        /// Keys are compared ordinally and case-sensitively, so "Common" and "common" are different
        /// prefixes.
        /// </summary>
        private readonly Dictionary<string, ILocalisedResourceProvider> resourceManagers = new Dictionary<string, ILocalisedResourceProvider>();

        public void AddResourceSet(string prefix, ILocalisedResourceProvider provider)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                throw new ArgumentException("prefix");
            }

            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            // Duplicates are rejected so that a key never has two possible sources.
            if (this.resourceManagers.ContainsKey(prefix))
            {
                Tracer.WriteError("Duplicate resource prefix '{0}'", prefix);
                throw new ArgumentException(String.Format(Properties.Resources.DuplicatePrefixFormat, prefix), "prefix");
            }

            Tracer.WriteVerbose("Adding resource provider for prefix '{0}'", prefix);
            this.resourceManagers.Add(prefix, provider);

            // "en" is always reported as available, even when no resource file is named for it.
            var availableCultures = new List<CultureInfo> { new CultureInfo("en") };
            
            // Update the available locales for supporting this culture
            foreach (var resourceProviders in this.resourceManagers)
            {
                // Recomputed from all providers on every add, so the list covers every
                // registration made so far.
                availableCultures.AddRange(resourceProviders.Value.AvailableLocales);
            }

            // All cultures support the default language.
            this.AvailableLocales = availableCultures.Distinct().ToList();
        }

        public bool TryGetString(IEnumerable<CultureInfo> cultures, string prefixedKey, out string localisedString)
        {
            localisedString = null;

            if (cultures == null)
            {
                throw new ArgumentNullException("cultures");
            }

            // An empty key misses quietly instead of throwing, unlike a null culture list.
            if (string.IsNullOrEmpty(prefixedKey))
            {
                return false;
            }

            string prefix;
            string key;
            if (!ParsePrefixedKey(prefixedKey, out prefix, out key))
            {
                Tracer.WriteInformation("ResXNamespacedResourceManager lookup failed for badly formed key '{0}'", prefixedKey);
                return false;
            }

            ILocalisedResourceProvider resourceManager;
            if (!this.resourceManagers.TryGetValue(prefix, out resourceManager))
            {
                Tracer.WriteInformation("ResXNamespacedResourceManager no entry found for prefix for key '{0}'", prefixedKey);
                return false;
            }

            if (!resourceManager.TryGetString(cultures, key, out localisedString))
            {
                Tracer.WriteInformation("ResXNamespacedResourceManager Could not find the value for key '{0}'", prefixedKey);
                return false;
            }

            Tracer.WriteVerbose("ResXNamespacedResourceManager found value '{0}' for key '{1}'", localisedString, prefixedKey);
            return localisedString != null;
        }

        /// <summary>
        /// Stays null until the first AddResourceSet call.
        /// </summary>
        public IEnumerable<CultureInfo> AvailableLocales { get; private set; }

        /// <summary>
        /// Takes a key that is made up of a prefix {everything before the first :} and the rest
        /// of the key.
        /// </summary>
        /// <param name="prefixedKey">The prefixed key</param>
        /// <param name="prefix">Returns the prefix part</param>
        /// <param name="key">returns the key part</param>
        /// <returns>A boolean indicating the string was broken up into a key and prefix correctly.</returns>
        private static bool ParsePrefixedKey(string prefixedKey, out string prefix, out string key)
        {
            prefix = null;
            key = null;

            if (string.IsNullOrEmpty(prefixedKey))
            {
                return false;
            }

            // Exactly one ':' is required. "Common:Title" splits into "Common" and "Title", while
            // "Common:A:B", ":Title" and "Common:" are all rejected.
            string[] parts = prefixedKey.Split(PrefixSeparator);
            if (parts.Length != 2 || string.IsNullOrEmpty(parts[0]) || string.IsNullOrEmpty(parts[1]))
            {
                return false;
            }

            prefix = parts[0];
            key = parts[1];
            return true;
        }
    }
}
