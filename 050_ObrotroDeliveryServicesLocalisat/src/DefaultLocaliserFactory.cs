#region

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Localisation.Interfaces;

#endregion

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Passes its provider into each DefaultLocaliser. Every Create overload ends in
    /// Create(IEnumerable&lt;CultureInfo&gt;).
    /// </summary>
    public class DefaultLocaliserFactory : ILocaliserFactory
    {
        ///////////////
        // Constructors
        ///////////////

        /// <summary>
        /// Construct a localiser factory with the given provider
        /// </summary>
        /// <param name="resourceProvider"></param>
        public DefaultLocaliserFactory(ILocalisedResourceProvider resourceProvider)
        {
            // A null provider is accepted here. AvailableLocales then reports none, and creating a
            // localiser from a culture list throws ArgumentNullException.
            ResourceProvider = resourceProvider;
        }

        public ILocalisedResourceProvider ResourceProvider { get; private set; }

        ///////////////
        // ILocaliserFactory methods
        // 
        // Please see http://msdn.microsoft.com/en-us/library/system.globalization.cultureinfo.isneutralculture.aspx to help
        // determine how this derics default and specific cultures
        ///////////////

        /// <summary>
        /// Create a localiser for the given cultures with the default culture being choosen according to the rules defined by the culture class.
        /// </summary>
        /// <param name="cultures">Enumerable of cultures to try to find references for in order</param>
        /// <returns></returns>
        public ILocaliser Create(IEnumerable<CultureInfo> cultures)
        {
            return new DefaultLocaliser(ResourceProvider, cultures);
        }

        /// <summary>
        /// Create a localiser for the given culture codes Culture rules apply 
        /// </summary>
        /// <param name="locales"></param>
        /// <returns></returns>
        public ILocaliser Create(IEnumerable<string> locales)
        {
            // Covert the string to CultureInfo
            if (locales == null)
            {
                // A null list becomes a single null culture, which the localiser constructor
                // rejects with ArgumentException.
                return Create((CultureInfo)null);
            }
            // Unparseable codes are dropped silently. If every code is dropped, the localiser gets
            // an empty order and only the default resource files are consulted.
            return Create(locales.Select(LocaleUtilities.GetCulture).Where(culture => culture != null).Distinct());
        }

        /// <summary>
        /// Create a localiser for the given culture code, if the culture is not specific the localiser will try to convert to
        /// a specific culture.
        /// </summary>
        /// <param name="locale"></param>
        /// <returns></returns>
        public ILocaliser Create(string locale)
        {
            // A null or invalid code ends up as an empty culture list, not an exception.
            return Create(new[] { locale });
        }

        /// <summary>
        /// Create a localiser for the given culture. This lookup orders resources in parallel with built in neutral culture code class
        /// based behaviour. This behaviour is to look for strings based on the user specified culture string, then a string imbedded
        /// in the default binary, failing that for resources defined in the default binary for a parent generic culture. In the case
        /// where the specified culture is neutral the lookup will skip that step.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public ILocaliser Create(CultureInfo culture)
        {
            // A null culture here throws ArgumentException from the localiser, unlike the string
            // overloads.
            return Create(new[] { culture });
        }

        public IEnumerable<CultureInfo> AvailableLocales
        {
            get
            {
                if (ResourceProvider == null)
                {
                    return new CultureInfo[0];
                }

                return this.ResourceProvider.AvailableLocales;
            }
        }
    }
}
