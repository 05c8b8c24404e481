/*
 * Empty internal class: only a parameterless constructor, with no fields or behaviour.
 */
namespace TelemetryService
{
    internal class TelemetryServiceInstance
    {
        public TelemetryServiceInstance()
        {

        }
    }
}
