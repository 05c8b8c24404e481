/*
 * Callback pair: UpdateProgress takes an integer progress delta, NotifyWorkDone signals
 * completion.
 */
namespace Telemetry
{
    public interface ICmdletCallback
    {
        void UpdateProgress(int delta);
        void NotifyWorkDone();
    }
}
