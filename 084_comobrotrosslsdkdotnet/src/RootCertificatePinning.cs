using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Limits the operating system's roots that a server may chain to. Pins are read from the
    /// application setting "com.obrotro.sslsdk.dotnet.PinnedRoots" as
    /// "host=thumbprint,thumbprint;host=thumbprint"; a pin for a host also covers its subdomains.
    /// A server with no pin may chain to any trusted root.
    /// </summary>
    internal sealed class RootCertificatePinning
    {
        internal const string PinsSetting = "com.obrotro.sslsdk.dotnet.PinnedRoots";

        private readonly Dictionary<string, HashSet<string>> pins = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        public RootCertificatePinning() : this(ConfigurationManager.AppSettings[PinsSetting])
        {
        }

        internal RootCertificatePinning(string setting)
        {
            foreach (string entry in (setting ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = entry.Split('=');
                if (pair.Length == 2)
                {
                    pins[pair[0].Trim().TrimStart('.')] = new HashSet<string>(Array.ConvertAll(pair[1].Split(','), t => t.Trim()), StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// The trusted roots that the named server may chain to.
        /// </summary>
        public X509Certificate2Collection FilterTrustedCertificates(X509Certificate2Collection trustedCertificates, string serverName)
        {
            for (string host = serverName.Trim().TrimEnd('.'); host.Length > 0; host = host.IndexOf('.') < 0 ? "" : host.Substring(host.IndexOf('.') + 1))
            {
                HashSet<string> thumbprints;
                if (pins.TryGetValue(host, out thumbprints))
                {
                    X509Certificate2Collection allowed = new X509Certificate2Collection();
                    foreach (X509Certificate2 certificate in trustedCertificates)
                    {
                        if (thumbprints.Contains(certificate.Thumbprint))
                        {
                            allowed.Add(certificate);
                        }
                    }
                    return allowed;
                }
            }
            return trustedCertificates;
        }
    }
}
