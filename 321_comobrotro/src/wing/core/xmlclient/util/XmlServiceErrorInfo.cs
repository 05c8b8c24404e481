/*
 * Holds the error ID, request class and optional details of a failed XML service request, and
 * renders them as one bracketed line for tracing. Only the request class is required. The other
 * parts are settable properties that ToString includes when they are not null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using RT = com.obrotro.wing;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Holder for the basic error information.
    /// </summary>
    public class XmlServiceErrorInfo
    {
        /// <summary>
        /// Set only by the three-argument constructor; ToString prints this array, not the
        /// Arguments property.
        /// </summary>
        private readonly string[] args;

        public XmlServiceErrorInfo(string requestClass, string errorId)
        {
            // A null or empty request class throws ArgumentException, while errorId may be null.
            if (string.IsNullOrEmpty(requestClass))
            {
                throw new ArgumentException("Must specify a request class");
            }
            RequestClass = requestClass;
            ErrorId = errorId;
        }

        public XmlServiceErrorInfo(string requestClass, string errorId, String[] args) : this(requestClass, errorId)
        {
            this.args = args;
        }

        public string RequestClass { get; private set; }

        public string ErrorId { get; set; }

        public string[] Arguments { get; set; }

        public Dictionary<String, Object> Properties { get; set; }

        public RT.types.ErrorResolution[] SuggestedResolutions { get; set; }

        public string InternalErrorType { get; set; }
        public string InternalErrorValue { get; set; }
        public string BrowserErrorValue { get; set; }

        public string RequestUrl { get; set; }

        public override string ToString()
        {
            var returnStr = new StringBuilder();

            // With ErrorId "X", RequestClass "R" and nothing else set, the result is:
            // XmlServiceErrorInfo for error ID "X" [Request class: R; ]
            returnStr.Append("XmlServiceErrorInfo for error ID \"" + ErrorId + "\" ");
            returnStr.Append("[");

            returnStr.Append("Request class: " + RequestClass + "; ");

            if (args != null)
            {
                returnStr.Append(EnumerableToString("Arguments", args));
            }

            if (InternalErrorType != null) returnStr.Append("Internal error type: " + InternalErrorType + "; ");
            if (InternalErrorValue != null) returnStr.Append("Internal error value: " + InternalErrorValue + "; ");
            if (BrowserErrorValue != null) returnStr.Append("Browser error value: " + BrowserErrorValue + "; ");


            // Only the dictionary values are printed, not their keys.
            if (Properties != null)
            {
                returnStr.Append(EnumerableToString("Properties", Properties.Values));
            }

            if (SuggestedResolutions != null)
            {
                returnStr.Append(EnumerableToString("Suggested Resolutions", SuggestedResolutions));
            }

            returnStr.Append("]");

            return returnStr.ToString();
        }

        /// <summary>
        /// Joins the values with commas and prints null items as empty strings, so name "Arguments"
        /// with {"a", null, "b"} gives "Arguments: a,,b;".
        /// </summary>
        private String EnumerableToString<T>(String name, IEnumerable<T> values)
        {
            var valuesStr = String.Join(",", values.Select(value => value == null ? "" : value.ToString()).ToArray());

            return name + ": " + valuesStr + ";";
        }
    }
}
