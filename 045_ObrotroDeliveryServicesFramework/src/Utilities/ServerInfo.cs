using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Management;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>
    /// Represents server
    /// </summary>
    public class ServerInfo
    {
        /// <summary>
        /// Static, so the domain check runs at most once per process, and every instance returns
        /// the cached answer.
        /// </summary>
        private static bool? isDomainJoined;
        private static readonly object lockObject = new object();

        /// <summary>
        /// Constructs a new instance of <see cref="ServerInfo"/> using the machine and host names.
        /// </summary>
        public ServerInfo()
            : this(Environment.MachineName, System.Net.Dns.GetHostName())
        {
        }
        /// <summary>
        /// Constructs a new instance of <see cref="ServerInfo"/>
        /// </summary>
        /// <param name="machineName"></param>
        /// <param name="hostname"></param>
        /// <exception cref="ArgumentNullException">when machine name or hostname is null.</exception>
        public ServerInfo(String machineName, String hostname)
        {
            // Empty strings are rejected as well as null, with ArgumentNullException in both
            // cases.
            if (String.IsNullOrEmpty(machineName))
                throw new ArgumentNullException("machineName");
            if (String.IsNullOrEmpty(hostname))
                throw new ArgumentNullException("hostname");

            MachineName = machineName;
            Hostname = hostname;
            IFeatureToggleState toggle = null;
            // Uses the registered toggle state when a service locator exists. Otherwise it falls
            // back to a new FeatureToggleState, so IsCloudServer is always set.
            if (ServiceLocation.Exists)
            {
                toggle = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            }
            if (toggle != null)
            {
                // The toggle is read once, at construction, so later toggle changes do not reach
                // existing instances.
                IsCloudServer = toggle.IsEnabled("StoreFrontCloudDeployment");
            }
            else
            {
                IsCloudServer = new FeatureToggleState().IsEnabled("StoreFrontCloudDeployment");
            }
        }
        /// <summary>
        /// Get machine name
        /// </summary>
        public String MachineName
        {
            get;
            private set;
        }
        /// <summary>
        /// Get host name
        /// </summary>
        public String Hostname
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the server's domain role to determine if it is joined to a domain.
        /// </summary>
        /// <returns></returns>
        public bool IsDomainJoined
        {
            get
            {
                // The lock ensures that concurrent first reads run the WMI query only once.
                lock (lockObject)
                {
                    if (!isDomainJoined.HasValue)
                    {
                        isDomainJoined = IsDomainMember();
                    }
                }

                // Safe to read after the lock, because the value is set before the lock is
                // released and never cleared.
                return isDomainJoined.Value;
            }
        }

        /// <summary>
        /// Get this server's feature toggle setting for Cloud Deployment
        /// </summary>
        public bool IsCloudServer { get; private set; }

        /// <summary>
        /// Returns the ServerInfo for the local server
        /// </summary>
        public static ServerInfo LocalServer
        {
            // Each read builds a new instance, re-reading the machine name, host name and cloud
            // toggle.
            get { return new ServerInfo(); }
        }

        /// <summary>
        /// A human-readable string for debugging purposes.
        /// </summary>
        /// <returns></returns>
        [System.ComponentModel.Localizable(false)]
        public override String ToString()
        {
            return String.Format("ServerInfo MachineName: {0} Hostname: {1}", MachineName, Hostname);
        }

        /// <summary>
        /// Determines if the other server info is equal to this one, as derived from its hostname and machine name.
        /// </summary>
        /// <param name="other"><see cref="ServerInfo"/> to compare against.</param>
        /// <returns>True if the servers are the same, otherwise false.</returns>
        public bool Equals(ServerInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Names are compared without regard to case. IsCloudServer plays no part in equality.
            return other.Hostname.Equals(Hostname, StringComparison.OrdinalIgnoreCase) &&
                   other.MachineName.Equals(MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact type, so a derived instance never equals a ServerInfo.
            return obj.GetType() == typeof(ServerInfo) && Equals((ServerInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines both names so that servers sharing one name but not the other usually
                // hash apart.
                int hashCode = MachineName.GetHashCode();
                hashCode = (hashCode * 397) ^ Hostname.GetHashCode();

                return hashCode;
            }
        }

        /// <summary>
        /// Determines if the server is joined to a domain based on the domain role.
        /// </summary>
        /// <returns></returns>
        private static bool IsDomainMember()
        {
            // Queries the local machine by name through WMI. The name is placed inside single
            // quotes in the object path.
            using (ManagementObject wmiComputerSystem = new ManagementObject(String.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName)))
            {
                wmiComputerSystem.Get();

                var domainRole = wmiComputerSystem["DomainRole"];

                // A missing DomainRole is treated as 0, a stand-alone workstation, so the server
                // counts as not joined.
                if (domainRole == null)
                {
                    Trace.WriteLine(String.Format("[IsDomainMember] Missing DomainRole property on Win32_ComputerSystem object {0} - treat as DomainRole=0", wmiComputerSystem));
                    domainRole = (ushort)0;
                }
                // The unboxing cast requires DomainRole to arrive as a ushort. The fallback above
                // uses the same type.
                var iDomainRole = (ushort)domainRole;

                // Switch value meaning: 
                // 0 = Stand Alone Workstation
                // 1 = Member Workstation
                // 2 = Stand Alone Server
                // 3 = Member Server
                // 4 = Backup Domain Controller
                // 5 = Primary Domain Controller
                return iDomainRole != 0 && iDomainRole != 2;
            }
        }
    }


}
