/*
 * Lifecycle contract with paired Start and Stop calls.
 */
namespace Telemetry
{
    public interface IRunnable
    {
        void Start();
        void Stop();
    }
}
