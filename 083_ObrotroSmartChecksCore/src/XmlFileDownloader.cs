/*
 * Fetches a URL by HTTP GET marked as XML, returning the status code and body, or -1 when no
 * response came back.
 */
using System;
using System.Net;

namespace Obrotro.SmartChecks.Core
{
    public class XmlFileDownloader
    {
        public static int DownloadFile(string urlString, out string contents)
        {
            // new Uri throws on a null or malformed string.
            return DownloadFile(new Uri(urlString), out contents);
        }

        public static int DownloadFile(Uri url, out string contents)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "text/xml";

            return WebRequestHelper.SendWebRequest(request, null, 0, out contents);
        }
    }
}
