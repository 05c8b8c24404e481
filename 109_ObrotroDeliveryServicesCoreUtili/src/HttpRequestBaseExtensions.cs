using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Web;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class HttpRequestBaseExtensions
    {
        public static readonly string RemoteAddressServerVariableName = "REMOTE_ADDR";
        public static readonly string XForwardedForHeaderName = "X-Forwarded-For";

        public static string GetRemoteAddress(this HttpRequestBase request)
        {
            return request.ServerVariables[RemoteAddressServerVariableName];
        }

        public static string GetXForwardedForCombinedHeaderString(this HttpRequestBase request)
        {
            return GetCombinedHeaderString(request, XForwardedForHeaderName);
        }

        public static string[] GetXForwardedForHeaderValues(this HttpRequestBase request)
        {
             string[] headerValues = (request != null && request.Headers != null) ? request.Headers.GetValues(XForwardedForHeaderName) : null;
             return ParseHttpMultiValueHeader(headerValues);
        }

        private static string[] ParseHttpMultiValueHeader(string[] headerValues)
        {
            return (headerValues != null) ?
                headerValues.SelectMany(value => value.GetCommaSeparatedValues()).Select(value => value.Trim()).Where(value => !string.IsNullOrEmpty(value)).ToArray() :
                new string[0];
        }

        public static string[] GetMultiValues(this NameValueCollection nameValueCollection, string headerName)
        {
            string[] headerValues = (nameValueCollection != null && nameValueCollection.Count > 0) ? nameValueCollection.GetValues(headerName) : null;
            return ParseHttpMultiValueHeader(headerValues);
        }
        
        /// <summary>
        /// This method is used to return the Client address from a http-request object 
        /// </summary>
        /// <param name="request"></param>
        /// <returns>IP Address of the client (expressed as an IPv4 or IPv6 string)</returns>
        public static string GetClientAddress(this HttpRequestBase request)
        {
            string result = request.GetXForwardedForHeaderValues()
                .SelectIgnoringNulls(GetIpAddressOrNull)
                .FirstOrDefault() ??
                GetIpAddressOrNull(request.GetRemoteAddress());
            return result;
        }

        private static string GetIpAddressOrNull(string xForwardedForItem)
        {
            IPAddress ipAddress;
            string xForwardedForIp;
            int? xForwardedForPort;
            if (!HostnameUtilities.TryParseHostAndPort(xForwardedForItem, out xForwardedForIp, out xForwardedForPort) ||
                !IPAddress.TryParse(xForwardedForIp, out ipAddress))
            {
                return null;
            }

            return ipAddress.ToString();
        }

        /// <summary>
        /// This method is used to return the (X-Forwarded-For + Remote) addresses from a http-request object as string array
        /// This could be used when we want to audit request route addresses
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// All(X-Forwarded-For + Remote) IP Addresses from the given http-request 
        /// as an array of string object
        /// </returns>
        public static string[] GetRequestRouteAddresses(this HttpRequestBase request)
        {
            string[] xForwardedForHeaderValues = request.GetXForwardedForHeaderValues();
            string remoteAddress = request.GetRemoteAddress();

            if (!string.IsNullOrEmpty(remoteAddress))
            {
                xForwardedForHeaderValues = xForwardedForHeaderValues.Concat(new[] { remoteAddress }).ToArray();
            }

            return xForwardedForHeaderValues;
        }

        /// <summary>
        /// Gets the values of an HTTP header concatenated with a comma delimiter, or null if the header did not exist with the given name in the given request
        /// </summary>
        private static string GetCombinedHeaderString(this HttpRequestBase request, string headerName)
        {
            string[] headerValues = request.Headers.GetValues(headerName);
            if (headerValues == null)
            {
                return null;
            }

            return string.Join(", ", headerValues);
        }


        /// <summary>
        /// Gets the values of an HTTP header concatenated with a comma delimiter, or null if the header did not exist with the given name in the given request
        /// </summary>
        public static string GetCombinedMultipleCsvHeaderValue(this HttpRequestBase request, string headerName)
        {
            string[] headerValues = request.Headers.GetValues(headerName);
            if (headerValues != null)
            {
                return string.Join(", ", headerValues);
            }

            return null;
        }

        /// <summary>
        /// Gets the first of the comma-separated values of an HTTP header, trimmed, or null if the header did not exist with the given name in the given request
        /// </summary>
        public static string GetFirstMultipleCsvHeaderValue(this HttpRequestBase request, string headerName)
        {
            string headerValue = request.Headers[headerName];
            if (headerValue != null)
            {
                var headerValues = headerValue.Split(',');
                return headerValues.Select(v => v.Trim()).FirstOrDefault();
            }

            return null;
        }

        private static IEnumerable<string> GetCommaSeparatedValues(this string value)
        {
            return string.IsNullOrEmpty(value) ?
                Enumerable.Empty<string>() :
                value.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
