using System;
using System.Configuration.Install;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Installer logger used when no install context is available: writes to the console.
    /// </summary>
    internal sealed class ConsoleLogger : IInstallerLogger
    {
        public void LogMessage()
        {
            Console.WriteLine();
        }

        public void LogMessage(string message)
        {
            Console.WriteLine(message);
        }

        public void LogMessage(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }

    /// <summary>
    /// Installer logger that writes to the log of the running install session.
    /// </summary>
    internal sealed class ContextLogger : IInstallerLogger
    {
        private readonly InstallContext m_context;

        public ContextLogger(InstallContext context)
        {
            m_context = context;
        }

        public void LogMessage()
        {
            m_context.LogMessage(string.Empty);
        }

        public void LogMessage(string message)
        {
            m_context.LogMessage(message);
        }

        public void LogMessage(string format, params object[] args)
        {
            m_context.LogMessage(string.Format(null, format, args));
        }
    }

    /// <summary>
    /// Installer logger that discards every message.
    /// </summary>
    internal sealed class NullLogger : IInstallerLogger
    {
        public void LogMessage()
        {
        }

        public void LogMessage(string message)
        {
        }

        public void LogMessage(string format, params object[] args)
        {
        }
    }
}
