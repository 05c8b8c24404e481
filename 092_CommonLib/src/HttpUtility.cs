/*
 * Performs an HTTP GET, optionally through a proxy, and returns the status code as an int, with
 * the body and any error message in out parameters. Error statuses returned by the server yield
 * their own code and an empty body, and any other failure yields 0.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace CommonLib
{
    public class HttpUtility
    {

        /// <summary>
        /// Get online configuration file content if it is available
        /// </summary>
        /// <param name="url"></param>
        /// <param name="text"></param>
        /// <param name="errorString"></param>
        /// <param name="iProxy"></param>
        /// <returns></returns>
        public static int GetWebContent(string url, out string text, out string errorString, IWebProxy iProxy = null)
        {
            errorString = "";
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                if (iProxy != null)
                {
                    httpWebRequest.Proxy = iProxy;
                }
                httpWebRequest.Method = "GET";
                
                using (var httpResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    var encoding = System.Text.Encoding.ASCII;
                    // A Content-Type containing "/xml" after its first character, such as
                    // "text/xml" or "application/xml", is read as UTF-8; any other content is read
                    // as ASCII.
                    if (httpResponse.Headers["Content-Type"].IndexOf("/xml") > 0)
                    {
                        encoding = System.Text.Encoding.UTF8;
                    }
                    using (StreamReader sr = new StreamReader(httpResponse.GetResponseStream(), encoding)) //有XML會是UTF-8
                    {
                        text = sr.ReadToEnd();
                        return (int)httpResponse.StatusCode;
                    }
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                text = "";
                errorString = ex.Message;
                return (int)errorResponse.StatusCode;
            }
            catch (Exception ex)
            {
                text = "";
                errorString = ex.Message;
                return 0;
            }
        }
    }
}
