using System;
using System.Linq;

namespace CommonLib.ToolsConifgService
{
    //https://en.wikipedia.org/wiki/List_of_HTTP_status_codes
    public class ToolsConifgResult
    {
        /// <summary>
        /// HTTP GET request url
        /// </summary>
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// Error string when getting configuration
        /// </summary>
        public string ErrorString
        {
            get;
            set;
        }

        /// <summary>
        /// No error when getting configration
        /// </summary>
        public bool Success
        {
            get
            {
                return String.IsNullOrEmpty(this.ErrorString);
            }
        }
        /// <summary>
        /// HTTP response status code
        /// </summary>
        public int HttpStatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// HTTP response content
        /// </summary>
        public object Content
        {
            get;
            set;
        }

        /// <summary>
        /// HTTP response content in string format
        /// </summary>
        public string StringContent
        {
            get
            {
                if (Content != null)
                    return this.Content.ToString();
                else
                    return "";
            }
            set
            {
                this.Content = value;
            }
        }

        /// <summary>
        /// The previous result from other host
        /// Null if getting response from primary host successfully with no retry.
        /// </summary>
        public ToolsConifgResult PreviousResult
        {
            get;
            internal set;
        }
    }
}
