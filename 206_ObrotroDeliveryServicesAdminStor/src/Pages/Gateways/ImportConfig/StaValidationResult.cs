/*
 * Outcomes of an STA validation step in gateway configuration import.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public enum StaValidationResult
    {
        Success,
        ResolveError,
        Mismatch,
        MissingID
    }
}
