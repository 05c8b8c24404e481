/*
 * Defines the callback signature for progress notifications, taking the sender and its
 * ProgressArgs.
 */
namespace Obrotro.DeliveryServices.InstallController
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressArgs e);
}
