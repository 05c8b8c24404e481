namespace Obrotro.StoreFrontConfiguration
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Net.NetworkInformation;

    using Obrotro.DeliveryServices.CoreUtilities;

    using DeliveryServicesHostBaseUtilities = Obrotro.DeliveryServices.Framework.Deployment.Utilities.HostbaseUtilities;

    /// <summary>
    /// Provides methods that manage the host.
    /// </summary>
    public static class HostUtilities
    {
        #region Public Methods and Operators

        /// <summary>
        /// This method validates Hostbase Url for all DI use cases and returns absolute Uri.
        /// It fixes datacore's Hostbaseurl implementation which doesn't permit Cname entries and IPv6 addresses;
        /// also correctly resolves TrustDomains. 
        /// </summary>
        /// <param name="url">Hostbase url</param>
        /// <returns>Absolute Uri from the url, if valid</returns>
        public static Uri ValidateHostBaseUrl(string url)
        {
            // All validation is delegated. This wrapper adds no checks of its own.
            return DeliveryServicesHostBaseUtilities.ValidateHostBaseUrl(url);
        }

        /// <summary>
        /// Creates a 'Audience' instance name given a hostbase Uri. It was decided to use only the Scheme and Authority
        /// parts of the uri instead of the complete uri (with path)
        /// </summary>
        /// <param name="hostbaseUri">hostbase Uri (including scheme, Authority and Path) </param>
        /// <returns>
        /// String Audience name (scheme + authority)
        /// </returns>
        public static string CreateAudienceName(Uri hostbaseUri)
        {
            if (hostbaseUri == null)
            {
                throw new ArgumentNullException("hostbaseUri");
            }

            return hostbaseUri.Scheme + "-" + hostbaseUri.Authority.Replace(":", "-");
        }

        /// <summary>
        /// This method joints multiple fragments to make up a URL string. 
        /// This method takes care of all special cases likes adding and removing 'http' scheme at start and '/' after authority and eacch fragment;
        /// Pass the fragments in right order, like base service url then service hostbase url then service virtual path
        /// </summary>
        /// <param name="fragments">
        /// url fragments
        /// </param>
        /// <returns>
        /// joined url
        /// </returns>
        public static string JoinUrlFragments(params string[] fragments)
        {
            if (fragments == null)
            {
                throw new ArgumentNullException("fragments");
            }

            // A null element is reported under the same parameter name as a null array.
            if (fragments.Any(x => x == null))
            {
                throw new ArgumentNullException("fragments");
            }

            // With no fragments the result is the empty string.
            string result = string.Empty;

            bool first = true;
            foreach (string fragment in fragments)
            {
                if (first)
                {
                    // The first fragment is kept exactly as given, slashes included. No scheme is
                    // added or removed anywhere in this method.
                    result = fragment;
                    first = false;
                }
                else
                {
                    result = result.TrimEnd('/') + "/" + fragment.TrimStart('/');
                }
            }

            return result;
        }

        /// <summary>
        /// Check IP address range format of either IPv4 or IPv6.
        /// </summary>
        /// <param name="ipAddress">the IP address</param>
        /// <returns>true if input is a range subnet pattern</returns>
        public static bool IsValidSubnetIPAddress(string ipAddress)
        {
            // Lower-casing first lets the round-trip comparison below accept upper-case IPv6 hex.
            // The input must not be null.
            ipAddress = ipAddress.ToLowerInvariant();
            IPAddress ipAdd = HostnameUtilities.ParseIpAddress(ipAddress);

            if (ipAdd == null)
            {
                return false;
            }

            // Multicast and link-local IPv6 addresses are rejected even when they parse.
            if (ipAdd.IsIPv6Multicast || ipAdd.IsIPv6LinkLocal)
            {
                return false;
            }

            // The input must already be in IPAddress's canonical text. A parsed "0:0:0:0:0:0:0:1"
            // prints as "::1" and so is rejected.
            bool getBack = String.Equals(ipAddress, ipAdd.ToString());
            if (!getBack)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a value indicating whether the computer is a server or workstation that has been assigned to a domain.
        /// </summary>
        /// <returns>true if the computer is a member of a domain; false otherwise</returns>
        /// <exception cref="ManagementException">if the query failed</exception>
        public static bool IsDomainMember()
        {
            // Get() throws ManagementException if the WMI query fails.
            using (var computerSystem = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName)))
            {
                computerSystem.Get();
                // The property is cast to ushort, matching its WMI uint16 type. Any role other
                // than 0 and 2 counts as a domain member.
                var domainRole = (ushort)computerSystem["DomainRole"];

                // 0 is a standalone workstation, 2 is a standalone server
                return domainRole != 0 && domainRole != 2;
            }
        }

        /// <summary>
        /// Returns the DNS domain name that the computer is configured for.
        /// </summary>
        /// <returns>Domain name</returns>
        /// <exception cref="InvalidOperationException">The computer is not a member of a domain</exception>
        public static string GetDomainName()
        {
            // Each call runs a fresh WMI query. The name itself comes from the IP stack's
            // settings, not from WMI.
            if (IsDomainMember())
            {
                return IPGlobalProperties.GetIPGlobalProperties().DomainName;
            }

            throw new InvalidOperationException("Not a domain member");
        }

        #endregion
    }
}
