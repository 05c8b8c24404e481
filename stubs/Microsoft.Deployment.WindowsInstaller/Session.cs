// Stand-in for Microsoft.Deployment.WindowsInstaller (the installer host is not served and is not
// rebuilt): the session that the installer hands to a custom action, with the members the custom
// actions call. Its log is a TextWriter given by whoever starts the action, who also sets the
// properties (for a deferred action, "CustomActionData" to the property named after the action).
using System;
using System.Collections.Generic;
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
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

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

        /// <summary>An installer property (names are case-sensitive); one never set reads as "".</summary>
        public string this[string property]
        {
            get { return properties.TryGetValue(property, out var value) ? value ?? string.Empty : string.Empty; }
            set { properties[property] = value; }
        }

        /// <summary>The data of a deferred action, read from its "CustomActionData" property.</summary>
        public CustomActionData CustomActionData
        {
            get { return new CustomActionData(this["CustomActionData"]); }
        }

        /// <summary>Sends a message to the installer; there is no installer UI here, so it goes to the log.</summary>
        public void Message(InstallMessage messageType, Record record)
        {
            Log("{0}: {1}", messageType, record);
        }
    }
}
