/*
 * Defines the XML service transport values and a TransportType descriptor that pairs a transport
 * with a caption and a flag for whether an SSL relay port is needed. Equality and hashing of
 * TransportType depend only on the transport value.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public enum XmlServiceTransport
    {
        HTTP = 0,
        HTTPS = 1,
        SSL = 2,
        /// <summary>
        /// The alias names share the three underlying values: SslRelay and HTTPSSLBrokering are
        /// both 2. Code comparing values cannot tell any alias from its original.
        /// </summary>
        Http = HTTP,
        Https = HTTPS,
        SslRelay = SSL,
        HTTPSSLBrokering = SSL
    }

    public class TransportType
    {
        public string Caption { get; set; }
        /// <summary>
        /// This is only a flag. Nothing in this type validates or stores a port.
        /// </summary>
        public bool RequiresSSLRelayPort { get; set; }
        public XmlServiceTransport XmlServiceTransport { get; set; }

        [Localizable(false)]
        public override string ToString()
        {
            return string.Format("Caption: {0}", Caption);
        }

        public bool Equals(TransportType other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Only the transport value is compared, so captions and the relay-port flag do not
            // affect equality.
            return Equals(other.XmlServiceTransport, XmlServiceTransport);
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
            // The exact type check makes subclass instances compare unequal.
            if (obj.GetType() != typeof(TransportType))
            {
                return false;
            }
            return Equals((TransportType)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same single field as Equals, so equal descriptors always hash alike.
            return XmlServiceTransport.GetHashCode();
        }
    }
}
