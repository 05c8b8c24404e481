/*
 * Holds an HTTP response together with its body text. The body is read from the response stream on
 * the first access to Contents and then cached. A wrapper built from a string never touches a
 * response.
 */
using System;
using System.IO;
using System.Net;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public class WebResponseWrapper
    {
        public HttpWebResponse Response
        {
            get; set;
        }

        private string _contents;

        public string Contents
        {
            get
            { 
                // A null cache triggers a read, so a wrapper with no response and null contents
                // throws ArgumentNullException here.
                return _contents ?? (_contents = ExtractContentFromResponse(this.Response));
            }
            set
            {
                _contents = value;
            }
        }

        public WebResponseWrapper(HttpWebResponse response)
        {
            this.Response = response;
        }

        public WebResponseWrapper(string contents)
        {
            this.Response = null;
            this.Contents = contents;
        }

        private static string ExtractContentFromResponse(HttpWebResponse response)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            using (var responseStream = response.GetResponseStream())
            {
                if (responseStream == null)
                {
                    throw new WebException("Null response stream.");
                }

                // A StreamReader with default settings decodes as UTF-8 unless a byte-order mark
                // says otherwise; the response's declared charset is not consulted.
                using (var responseReader = new StreamReader(responseStream))
                {
                    var responseContents = responseReader.ReadToEnd();
                    return responseContents;
                }
            }
        }
    }
}
