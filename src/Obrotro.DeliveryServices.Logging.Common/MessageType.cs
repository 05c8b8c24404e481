// Stands in for the undelivered shared logging assembly: the severities the parts log with. The
// parts name each severity in more than one spelling (Error and ERROR, ...); each spelling is the
// same value, so a table keyed by one spelling serves the others.
namespace Obrotro.DeliveryServices.Logging.Common
{
    public enum MessageType
    {
        Error = 1,
        ERROR = Error,
        LOGGING_ERROR = Error,
        Exception = Error,
        Warning = 2,
        WARNING = Warning,
        Information = 4,
        INFORMATION = Information,
        Info = Information,
        INFO = Information,
        Success = 8,
        TRACE = 16,
    }
}
