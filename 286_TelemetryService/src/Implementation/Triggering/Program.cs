/*
 * Declares RegistryNameValueChangeDelegate, a parameterless void delegate type.
 */
namespace TelemetryService.Implementation.Triggering
{
    public delegate void RegistryNameValueChangeDelegate();
}
