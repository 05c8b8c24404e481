/*
 * Installer platforms for the HTML5 configuration page: Mac or Windows.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    public enum InstallerType
    {
        Mac,
        Windows
    }
}
