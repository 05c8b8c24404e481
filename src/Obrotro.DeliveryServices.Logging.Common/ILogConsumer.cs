// Stands in for the undelivered shared logging assembly: the contract of an output (text file,
// event log) that the logging part's logger (051) hands each logged event to.
namespace Obrotro.DeliveryServices.Logging.Interfaces
{
    public interface ILogConsumer
    {
        void LogMessageReceived(object sender, LogEvent ev);
    }
}
