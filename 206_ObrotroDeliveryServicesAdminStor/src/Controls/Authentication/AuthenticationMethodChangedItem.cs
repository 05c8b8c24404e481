/*
 * Handler signatures for events raised when an authentication method is modified or its enabled
 * state changes.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    public delegate void AuthenticationMethodChangedHandler(object sender, AuthenticationMethodModifiedEventArgs args);

    public delegate void AuthenticationMethodEnabledChangedHandler(object sender, AuthenticationMethodEnabledChangedEventArgs args);
}
