namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// What a console page shows when refreshing its service failed: the error's description.
    /// </summary>
    public class RefreshErrorViewModel
    {
        public string ErrorDescription { get; set; }
    }
}
