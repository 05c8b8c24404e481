/*
 * Logging contract with a no-argument, a plain-message and a format-with-arguments overload.
 */
namespace Obrotro.Diagnostics.Tracing
{
    public interface IInstallerLogger
    {
        void LogMessage();
        void LogMessage(string message);
        void LogMessage(string format, params object[] args);
    }
}
