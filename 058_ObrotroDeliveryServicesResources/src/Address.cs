/*
 * Holds a host name with an optional port number, checking both in the constructors so an instance
 * never has an empty host or a port outside 0 to 65535. ToString formats the address, and equality
 * and hashing compare host and port together.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
    public class Address
    {
        public Address(string host, int port)
        {
            ValidateHost(host);
            ValidatePort(port);

            Host = host;
            Port = port;
        }

        /// <summary>
        /// Port stays null here, so ToString returns the host alone.
        /// </summary>
        public Address(string host)
        {
            ValidateHost(host);

            Host = host;
        }

        public string Host { get; private set; }
        public int? Port { get; private set; }

        public override string ToString()
        {
            if (!Port.HasValue)
            {
                return Host;
            }

            // Hosts containing a colon are bracketed so the port stays separable, e.g. "::1" with
            // port 80 gives "[::1]:80".
            return string.Format(Host.Contains(":") ? "[{0}]:{1}" : "{0}:{1}", Host, Port);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Port hashes to 0.
                return ((Host != null ? Host.GetHashCode() : 0)*397) ^ Port.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type match is required, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Address)obj);
        }


        private bool Equals(Address address)
        {
            // The host comparison is case-sensitive, and two null ports count as equal.
            return address != null && string.Equals(Host, address.Host) && Port == address.Port;
        }

        private void ValidateHost(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentOutOfRangeException("host", host, "Invalid host");
            }
        }

        private void ValidatePort(int port)
        {
            // Both bounds are inclusive, so 0 and 65535 are accepted.
            if (port < 0 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port", port, "Port out of range");
            }
        }
    }
}
