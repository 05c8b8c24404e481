namespace Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Dialogs
{
    /// <summary>
    /// Base of the account self service pages an IAccountSelfServiceExtensionFactory creates for an IIS site
    /// </summary>
    public abstract class AccountSelfServiceExtensionBase
    {
    }
}
