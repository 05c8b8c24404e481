// Stands in for the undelivered localisation contracts assembly: the source of raw localised
// strings that a localiser reads (050's ResXFileResourceManager and PrefixedLocalisedResourceProvider).
namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    using System.Collections.Generic;
    using System.Globalization;

    public interface ILocalisedResourceProvider
    {
        IEnumerable<CultureInfo> AvailableLocales { get; }

        bool TryGetString(IEnumerable<CultureInfo> cultures, string key, out string localisedString);
    }
}
