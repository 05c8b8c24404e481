// Stand-in for Microsoft.Deployment.WindowsInstaller's Record and InstallMessage (the installer host
// is not served): the fields of a message a custom action sends to the installer.
using System.Globalization;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>Kinds of message sent through Session.Message (Windows Installer's INSTALLMESSAGE values).</summary>
    public enum InstallMessage
    {
        Progress = 0x0A000000,
        CommonData = 0x0B000000
    }

    /// <summary>A record of numbered fields; field 0 is the format, fields 1 to FieldCount the data.</summary>
    public class Record
    {
        private readonly object[] fields;

        public Record(int fieldCount)
        {
            fields = new object[fieldCount + 1];
        }

        public int FieldCount
        {
            get { return fields.Length - 1; }
        }

        public object this[int field]
        {
            get { return fields[field]; }
            set { fields[field] = value; }
        }

        public void SetInteger(int field, int value)
        {
            fields[field] = value;
        }

        /// <summary>The data fields as the install log shows them: "1: value 2: value ...".</summary>
        public override string ToString()
        {
            return string.Join(" ", Enumerable.Range(1, FieldCount).Select(i => string.Format(CultureInfo.InvariantCulture, "{0}: {1}", i, fields[i])));
        }
    }
}
