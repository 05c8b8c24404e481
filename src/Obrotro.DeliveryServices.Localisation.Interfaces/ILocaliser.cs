// Stands in for the undelivered localisation contracts assembly: the localiser that turns a
// resource key (with format parameters) into text for the request's cultures. Partial, so each
// part that calls further members adds them in a file of its own.
namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    public partial interface ILocaliser
    {
        string GetString(string key, params object[] parameters);
    }
}
