using System;
using System.IO;
using System.Xml;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    /// Collects complete trace events from several log files under one wrapping log element so they
    /// can be queried together.
    /// </summary>
    public class XmlLogFileReader
    {
        #region Constants

        public static readonly string E2ENamespace = "http://schemas.microsoft.com/2004/06/E2ETraceEvent";
        public const string DefaultPrefix = "e2e";

        private const string DocumentNodeName = "log";
        private const string EventNodeName = "E2ETraceEvent";
        private const string XmlWrapper = "<?xml version='1.0'?><log/>";

        private const string EventXPath = "/log/e2e:E2ETraceEvent";

        private const string EventStart = "<E2ETraceEvent";
        private const string EventEnd = "</E2ETraceEvent>";
        private static readonly int EventEndLength = EventEnd.Length;
        #endregion

        #region Properties
        public XmlDocument Xml
        {
            get;
            private set;
        }
        #endregion

        #region Constructor

        public XmlLogFileReader()
        {
            Xml = new XmlDocument();
            Xml.LoadXml(XmlWrapper);
        }
        #endregion

        #region Methods

        public void AddLogFile(string filePath)
        {
            // A file that does not exist is reported as out of range rather than passed on to the
            // stream open.
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException("filePath");
            if (!File.Exists(filePath)) throw new ArgumentOutOfRangeException("filePath");

            //only keep the E2ETraceEvents elements
            var innerXml = TrimToEvents(ReadAllFileText(filePath));
            // A fragment that still fails to parse is skipped, so one bad file leaves earlier
            // content intact.
            try
            {
                var fragment = Xml.CreateDocumentFragment();
                fragment.InnerXml = innerXml;

                Xml.DocumentElement.AppendChild(fragment);
            }
            catch
            {
                //ignore exceptions
            }
        }

        public XmlNodeList Events
        {
            get
            {
                return
                    Xml.SelectNodes(EventXPath, GetE2ENamespaceManager(Xml, DefaultPrefix));
            }
        }

        /// <summary>
        /// Events use the E2E namespace, so XPath queries need a prefix bound to it to match them.
        /// </summary>
        public static XmlNamespaceManager GetE2ENamespaceManager(XmlDocument document, string prefix = DefaultPrefix)
        {
            XmlNamespaceManager nsem = new XmlNamespaceManager(document.NameTable);
            nsem.AddNamespace(prefix, E2ENamespace);
            return nsem;
        }

        /// <summary>
        /// Keeps text from the first event start to the end of the last complete event; a trailing
        /// partial event, as in a file still being written, is cut off.
        /// </summary>
        public static string TrimToEvents(string xml)
        {
            if (string.IsNullOrEmpty(xml)) return string.Empty;

            //see if we can find the start
            int startIndex = xml.IndexOf(EventStart, StringComparison.Ordinal);
            // No event start at all means nothing usable, so empty text is returned.
            if (startIndex == -1) return string.Empty;
      
            //trim to the start event, this could impact the end index
            if (startIndex > 0)
                xml = xml.Substring(startIndex);

            //re-find the end index after trimming
            var endIndex = xml.LastIndexOf(EventEnd, StringComparison.Ordinal);

            //trim to the last entered event if they are present
            var finalEventStartIndex = endIndex + EventEndLength;

            //check whether the last end event is at the end of the text
            if (finalEventStartIndex != xml.Length)
            {
                //see if there is another start event
                endIndex = xml.LastIndexOf(EventStart, StringComparison.Ordinal);
                // The only event start is at the beginning and it is incomplete, so no complete
                // event remains.
                if (endIndex == 0)
                    return string.Empty;

                xml = xml.Substring(0, endIndex);
            }

            return xml;
        }


        /// <summary>
        /// Reads the file with shared read/write access so that it can be read while another process is writing to it.
        /// </summary>
        private string ReadAllFileText(string path)
        {
            // Sharing ReadWrite lets the file be read while a tracer still holds it open for
            // writing.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fileStream))
            {
                return sr.ReadToEnd();
            }
        }
        #endregion
    }
}
