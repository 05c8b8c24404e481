// Stand-in for the setup engine's log (Obrotro.Cxmi.Common): writes each entry to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Obrotro.Cxmi.Common
{
    public enum LogCategory
    {
        Verbose,
        Information,
        Warning,
        Error,
        Debug,
        Info,
        Informational,
        Exception
    }

    public partial class CxmiLog
    {
        private static readonly CxmiLog instance = new CxmiLog();

        public static CxmiLog Instance
        {
            get { return instance; }
        }

        public void Write(LogCategory category, string message)
        {
            Trace.WriteLine(message, category.ToString());
        }

        public void Write(LogCategory category, string format, params object[] args)
        {
            Write(category, string.Format(format, args));
        }
    }
}
