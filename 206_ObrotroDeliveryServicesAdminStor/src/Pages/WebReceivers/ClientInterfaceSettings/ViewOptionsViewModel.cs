namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ClientInterfaceSettings
{
    /// <summary>
    /// This class represents the ViewOptionsviewModel.
    /// </summary>
    public class ViewOptionsViewModel
    {
    }
}
