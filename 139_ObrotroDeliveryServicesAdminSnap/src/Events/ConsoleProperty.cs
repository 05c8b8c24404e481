/*
 * Identifies which console setting a ConsolePropertyChangedEventArgs reports.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public enum ConsoleProperty
    {
        IsEnabled,

        Mode
    }
}
