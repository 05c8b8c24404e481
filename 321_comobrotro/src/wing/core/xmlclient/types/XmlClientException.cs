using System;
using System.Linq;
using System.Text;
using com.obrotro.wing.core.xmlclient.transactions;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Abstract base class for the Exceptions being thrown on the XMLClient level.
    /// The exception contains an ErrorId
    /// </summary>
    public abstract class XmlClientException : Exception
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="errorId">the id of the error</param>
        protected XmlClientException(string errorId)
            : this(errorId, new object[0]) {}

        /// <summary>
        /// Constructor with error arguments that will be displayed with toString
        /// </summary>
        /// <param name="errorId">the id of the error</param>
        /// <param name="args"> the arguments (o == null)?"":o.toString()</param>
        protected XmlClientException(string errorId, object[] args)
            : this(errorId, buildMessage(errorId, args), args) {}

        /// <summary>
        /// All constructors end here. A null args becomes an empty array, so ErrorArguments is
        /// never null and subclasses can size their argument arrays from its Length.
        /// </summary>
        protected XmlClientException(string errorId, string message, object[] args)
            : base(message)
        {
            ErrorId = errorId;
            ErrorArguments = args ?? new object[0];
        }
        
        /// <summary>
        /// Array of error arguments.
        /// </summary>
        public object[] ErrorArguments { get; private set; }

        /// <summary>
        /// compares this ErrorId with another one
        /// </summary>
        /// <param name="errorId"></param>
        /// <returns>true if the ErrorId is equal</returns>
        public bool isEqual(string errorId)
        {
            // Ordinal, case-sensitive comparison. It throws NullReferenceException if the
            // exception was built with a null errorId.
            return ErrorId.Equals(errorId);
        }



        /// <summary>
        /// Log information about the exception to the standard logging channels.
        /// </summary>
        /// <param name="transaction">The XML transaction from which the error was generated</param>
        /// <param name="xmlServiceStatus">the status returned from the XML Transport Interface, if know</param>
        public abstract void logException(ParsedTransaction transaction, string xmlServiceStatus);

        public void logException(ParsedTransaction transaction)
        {
            logException(transaction, null);
        }

        /// <summary>
        /// Internal error description. E.g. json parsing error 
        /// </summary>
        public string ErrorId { get; private set; }

        /// <summary>
        /// The code of the exception inside Xml returned from upstream systems
        /// </summary>
        public string XmlErrorId { get; set; }

        /// <summary>
        /// The xml transaction class that was being processed at the time of the exception (XML API request)
        /// </summary>
        public string RequestClass { get; set; }

        /// <summary>
        /// The Url of the current UDD request
        /// </summary>
        public string RequestUrl { get; set; }

        /// <summary>
        /// Builds the exception text for the constructors that are not given one. ("UnknownHost",
        /// ["srv"]) gives "UnknownHost(srv)", ("X", [null, 5]) gives "X(,5)", and no arguments give
        /// the id alone.
        /// </summary>
        private static string buildMessage(string errorId, object[] args)
        {
            var sb = new StringBuilder();

            sb.Append(errorId);

            if (args != null && args.Length != 0)
            {
                sb.Append("(");
                sb.Append(string.Join(",", args.Select(o => (o ?? "").ToString()).ToArray()));
                sb.Append(")");
            }
            return sb.ToString();
        }
    }
}
