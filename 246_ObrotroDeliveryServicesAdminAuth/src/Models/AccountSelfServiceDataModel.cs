namespace Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Models
{
    /// <summary>
    /// Account self service settings of an authentication service, as read by AccountSelfServiceBL.GetDataModel
    /// </summary>
    public class AccountSelfServiceDataModel
    {
        /// <summary>
        /// Whether users may always change their password
        /// </summary>
        public bool AllowAlwaysChangePassword { get; set; }
    }
}
