// The cultures a localiser factory holds resources for (read by the forms protocol, 319).
namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    using System.Collections.Generic;
    using System.Globalization;

    public partial interface ILocaliserFactory
    {
        IEnumerable<CultureInfo> AvailableLocales { get; }
    }
}
