// Stand-in for Microsoft.Deployment.WindowsInstaller (the installer host is not served and is not
// rebuilt): the session that the installer hands to a custom action, with the members the custom
// actions call. Its log is a TextWriter given by whoever starts the action.
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>What a custom action tells the installer.</summary>
    public enum ActionResult
    {
        Success
    }

    /// <summary>Marks a method that the installer may call as a custom action.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    /// <summary>The installer session of one custom action; Log writes a line to the install log.</summary>
    public class Session
    {
        private readonly TextWriter log;

        public Session(TextWriter log)
        {
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public void Log(string msg)
        {
            log.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
