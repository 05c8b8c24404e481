using System;
using System.Globalization;
using System.Net;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Parsing and formatting of host names, IP addresses and "host:port" strings
    /// (an IPv6 address with a port is written in brackets, "[::1]:443").
    /// </summary>
    public static class HostnameUtilities
    {
        public static bool TryParseHostAndPort(string hostAndPort, out string host, out int? port)
        {
            host = null;
            port = null;
            if (string.IsNullOrEmpty(hostAndPort))
                return false;

            string text = hostAndPort.Trim();
            string portText = null;
            if (text.StartsWith("[", StringComparison.Ordinal))
            {
                int close = text.IndexOf(']');
                if (close < 0)
                    return false;
                string rest = text.Substring(close + 1);
                if (rest.Length > 0)
                {
                    if (rest[0] != ':')
                        return false;
                    portText = rest.Substring(1);
                }
                text = text.Substring(1, close - 1);
            }
            else
            {
                int colon = text.IndexOf(':');
                // More than one colon: a bare IPv6 address, which has no port
                if (colon >= 0 && colon == text.LastIndexOf(':'))
                {
                    portText = text.Substring(colon + 1);
                    text = text.Substring(0, colon);
                }
            }

            if (text.Length == 0)
                return false;

            if (portText != null)
            {
                int value;
                if (!int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out value) || value > IPEndPoint.MaxPort)
                    return false;
                port = value;
            }
            host = text;
            return true;
        }

        public static string FormatHostAndPortString(string host, int? port)
        {
            if (port == null)
                return host;
            string hostPart = host != null && host.Contains(":") ? "[" + host + "]" : host;
            return hostPart + ":" + port.Value.ToString(CultureInfo.InvariantCulture);
        }

        public static IPAddress ParseIpAddress(string ipAddress)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(ipAddress) && IPAddress.TryParse(ipAddress, out address) ? address : null;
        }

        public static bool IsValidIpAddress(string ipAddress)
        {
            return ParseIpAddress(ipAddress) != null;
        }

        public static bool IsValidHostName(string hostName)
        {
            return !string.IsNullOrEmpty(hostName) && Uri.CheckHostName(hostName) != UriHostNameType.Unknown;
        }

        public static string UrlCombine(string baseUrl, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                return baseUrl;
            if (string.IsNullOrEmpty(baseUrl))
                return relativePath;
            return baseUrl.TrimEnd('/') + "/" + relativePath.TrimStart('/');
        }
    }
}
