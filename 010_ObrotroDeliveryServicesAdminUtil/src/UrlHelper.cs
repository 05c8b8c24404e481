/*
 * Small static URL utilities built on System.Uri: joining path fragments with single slashes,
 * taking the last path segment, cutting a URL down to scheme, host and any explicit port, and
 * checking whether a string parses as a URI.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public static class UrlHelper
    {
        public static string JoinUrlFragments(params string[] fragments)
        {
            if (fragments == null)
            {
                throw new ArgumentNullException("fragments");
            }
            if (fragments.Any(x => x == null))
            {
                throw new ArgumentNullException("fragments", Resources.UrlHelper_Error_EachFragmentMustNotBeNull);    
            }
            string url = string.Empty;
            var firstFragmentEncountered = true;
            foreach (var fragment in fragments)
            {
                if (firstFragmentEncountered)
                {
                    url = fragment;
                    firstFragmentEncountered = false;
                }
                else
                {
                    //join the fragments
                    url = url.TrimEnd('/') + '/' + fragment.TrimStart('/');
                }
            } 
            return url;           
        }

        public static string GetLastUrlSegmentOrDefault(string url, string defaultValue)
        {
            string lastSegmentInUrl = defaultValue;
            try
            {
                var uri = new Uri(url);
                var possibleLastSegment = uri.Segments[uri.Segments.Length - 1];
                if (!string.IsNullOrEmpty(possibleLastSegment) && !possibleLastSegment.Equals("/"))
                {
                    lastSegmentInUrl = possibleLastSegment;
                }
            }
            catch
            {
                
            }
            Logger.TraceInfo("GetLastUrlSegmentOrDefault: [Url: {0}] [LastUrlSegment: {1}]", url, lastSegmentInUrl);
            return lastSegmentInUrl;
        }

        public static string StripPath(string inputUrl)
        {
            var uri = new Uri(inputUrl);
            if (inputUrl.ToLower().Contains(uri.Host + ":" + uri.Port))
            {
                var urlWithPort = uri.Scheme + Uri.SchemeDelimiter + uri.Host + ":" + uri.Port;
                return urlWithPort;
            }
            
            var url = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
            return url;
        }

        public static bool IsValidUri(string uriString)
        {
            try
            {
                new Uri(uriString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
