using System;
using System.IO;
using System.Net;

namespace Obrotro.SmartChecks.Core
{
    /// <summary>
    /// Static helpers that return the HTTP status code and put the response body or an error text
    /// in an out string.
    /// </summary>
    public class WebRequestHelper : TraceSourceProvider
    {
        /// <summary>
        /// Common return code when web http request success
        /// </summary>
        public const int SUCCESS = 200;

        /// <summary>
        /// Send web request and return contents if any. Generic error if unable to establish connection
        /// </summary>
        /// <param name="request">Request</param>
        /// <param name="data">Data to send if POST. Null and/or dataLength = 0 will sends GET</param>
        /// <param name="dataLength">length of data</param>
        /// <param name="responseMsg">Response string</param>
        /// <returns></returns>
        public static int SendWebRequest(HttpWebRequest request, byte[] data, int dataLength, out string responseMsg)
        {
            IAsyncResult asyncResult = null;
            try
            {
                // WebException from sending the request body is caught here; errors while getting
                // the response are handled in EndSendWebRequest.
                asyncResult = WebRequestHelper.BeginSendWebRequest(request, data, dataLength, null, null);
            }
            catch (WebException wException)
            {
                return WebRequestHelper.HandleWebException(wException, request, out responseMsg);
            }
            // Ending at once blocks until the response arrives, so this call is synchronous
            // overall.
            return WebRequestHelper.EndSendWebRequest(request, asyncResult, out responseMsg);
        }

        public static IAsyncResult BeginSendWebRequest(HttpWebRequest request, byte[] data, int dataLength, AsyncCallback asyncCallback, object userState)
        {
            // Zero or negative length means GET and data is ignored; data must hold at least
            // dataLength bytes for POST.
            if (dataLength <= 0)
            {
                request.Method = "GET";
            }
            else
            {
                request.Method = "POST";
                // Content length must be set before GetRequestStream opens the stream.
                request.ContentLength = dataLength;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, dataLength);
                }
            }

            return request.BeginGetResponse(asyncCallback, userState);
        }

        public static int EndSendWebRequest(HttpWebRequest request, IAsyncResult asyncResult, out string responseMsg)
        {
            responseMsg = string.Empty;
            try
            {
                using (HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        responseMsg = reader.ReadToEnd();

                        // Only success codes come through here; error statuses raise WebException
                        // and are handled below.
                        return (int)response.StatusCode;
                    }
                }
            }
            catch (WebException wException)
            {
                return WebRequestHelper.HandleWebException(wException, request, out responseMsg);
            }
        }

        /// <summary>
        /// Returns the HTTP status, or -1 when there was no HTTP response at all, e.g. DNS or
        /// connection failure.
        /// </summary>
        private static int HandleWebException(WebException exception, HttpWebRequest request, out string responseMsg)
        {
            responseMsg = string.Empty;

            // Certificate trust failures are rethrown with a readable message instead of being
            // returned as a code.
            if (WebExceptionStatus.TrustFailure == exception.Status)
            {
                throw new WebException(string.Format("The {0} connection to the remote server \"{1}\" on port {2} failed because a trust relationship could not be established.",
                   request.RequestUri.Scheme.ToUpperInvariant(), request.RequestUri.Host, request.RequestUri.Port), exception);
            }

            using (HttpWebResponse response = exception.Response as HttpWebResponse)
            {
                if (null != response)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        // get the error reason
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            string txtPeek;
                            // Reads at most the first 80 characters of the error body to judge
                            // whether it is an HTML error page.
                            bool bErrorPage = CheckErrorPageInWebResponse(reader, 80, out txtPeek);
                            // if there is no html tag in the content of the web error response
                            // or if the StatusCode is 400(Bad Request) which could possibly mean
                            // The "?code=.." needed to authenticate user is incorrect
                            if ((!bErrorPage) && (response.StatusCode == HttpStatusCode.BadRequest))
                            {
                                responseMsg = txtPeek;
                            }
                            // otherwise if there is the <html> tag, it means that the web server
                            // is not working correctly and the web server sent back an error page
                            else if (bErrorPage)
                            {
                                responseMsg = exception.Message;
                            }
                            else
                            {
                                responseMsg = txtPeek;
                            }
                        }
                        else
                        {
                            responseMsg = reader.ReadToEnd();
                        }

                        // An empty error body still gives the caller a message naming the URL and
                        // status code.
                        if ((response.StatusCode != HttpStatusCode.OK) && (0 == responseMsg.Length))
                        {
                            responseMsg = string.Format("The HTTP request to \"{0}\" returned HTTP status code {1}.",
                                request.RequestUri, (int)response.StatusCode);
                        }

                        return (int)response.StatusCode;
                    }
                }
                else
                {
                    responseMsg = exception.Message;
                    return -1;
                }
            }
        }

        /// <summary>
        /// Consumes up to count characters from reader, so the caller cannot reread them
        /// afterwards.
        /// </summary>
        private static bool CheckErrorPageInWebResponse(StreamReader reader, int count, out string response)
        {
            // now try to check if this is an error page
            char[] txtPeek = new char[count];
            int actualCharsRead = reader.Read(txtPeek, 0, txtPeek.Length);

            bool bErrorPage = false;

            // if the number of chars actually read
            // is equal to the number of chars we tried to read
            // and if we have any more to read
            if ((actualCharsRead == txtPeek.Length) && (reader.Peek() != (-1)))
            {
                bErrorPage = true;
                response = new string(txtPeek, 0, actualCharsRead);
            }
            else
            {
                // convert it to lower cases
                System.Text.StringBuilder tempBldr = new System.Text.StringBuilder(actualCharsRead);
                for (int i = 0; i < actualCharsRead; i++)
                {
                    tempBldr.Append(char.ToLowerInvariant(txtPeek[i]));
                }
                // A short body is returned lower-cased, so the text handed back differs in case
                // from what the server sent.
                response = tempBldr.ToString();
                // if the content is an html tag, server might send back
                // an incorrect response
                if (response.Contains("<html"))
                {
                    bErrorPage = true;
                }
            }
            return bErrorPage;
        }
    }
}
