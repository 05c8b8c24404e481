// Stands in for the undelivered localisation contracts assembly: creates a localiser for an
// ordered list of cultures. Partial, so each part that calls further members adds them in a file
// of its own.
namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    using System.Collections.Generic;
    using System.Globalization;

    public partial interface ILocaliserFactory
    {
        ILocaliser Create(IEnumerable<CultureInfo> cultures);
    }
}
