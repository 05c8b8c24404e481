/*
 * Wraps a DirectoryEntry and classifies it by its schema class name, so callers can ask whether an
 * entry can hold computer objects directly or somewhere beneath it. The constructor looks the
 * class name up once in a case-insensitive table and stores the resulting type. The two capability
 * properties then test that stored type against two fixed sets. All three tables are static, built
 * once and shared by every instance. A class name outside the table becomes Unknown, which belongs
 * to neither set.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class ADDirectoryEntryModel
    {
        /// <summary>
        /// Keys are LDAP schema class names compared with OrdinalIgnoreCase, so
        /// "OrganizationalUnit" and "organizationalUnit" both map to OrganizationalUnit. A class
        /// added here but not to the sets below reports false from both capability properties.
        /// </summary>
        private static readonly IDictionary<string, ADDirectoryEntryType> _directoryTypeMappings = CreateDirectoryTypeMappings();

        private static Dictionary<string, ADDirectoryEntryType> CreateDirectoryTypeMappings()
        {
            return new Dictionary<string, ADDirectoryEntryType>(StringComparer.OrdinalIgnoreCase)
                       {
                           {"configuration", ADDirectoryEntryType.Configuration},
                           {"container", ADDirectoryEntryType.Container},
                           {"country", ADDirectoryEntryType.Country},
                           {"domain", ADDirectoryEntryType.Domain},                           
                           {"domainDNS", ADDirectoryEntryType.DomainDns},
                           {"locality", ADDirectoryEntryType.Locality},
                           {"mSMQQueue", ADDirectoryEntryType.MsmqQueue},
                           {"nTDSService", ADDirectoryEntryType.NtdsService},
                           {"organization", ADDirectoryEntryType.Organization},
                           {"organizationalUnit", ADDirectoryEntryType.OrganizationalUnit},
                           {"server", ADDirectoryEntryType.Server},
                           {"serversContainer", ADDirectoryEntryType.ServersContainer},
                           {"sitesContainer", ADDirectoryEntryType.SitesContainer},                           
                           {"subnet", ADDirectoryEntryType.Subnet},
                           {"subnetContainer", ADDirectoryEntryType.SubnetContainer},
                       };
        }

        /// <summary>
        /// Only these three types report CanContainComputer; every other type, Unknown included,
        /// reports false.
        /// </summary>
        private static readonly HashSet<ADDirectoryEntryType> _canContainComputer = CreateCanContainComputerTable();

        private static HashSet<ADDirectoryEntryType> CreateCanContainComputerTable()
        {
            return new HashSet<ADDirectoryEntryType>(new[]
            {
                ADDirectoryEntryType.DomainDns,
                ADDirectoryEntryType.OrganizationalUnit,
                ADDirectoryEntryType.Container,  
            });
        }

        /// <summary>
        /// Holds every type in the mapping table, so any recognised class reports
        /// CanIndirectlyContainComputer and only Unknown reports false.
        /// </summary>
        private static readonly HashSet<ADDirectoryEntryType> _canIndirectlyContainComputer = CreateCanIndirectlyContainComputerTable();

        private static HashSet<ADDirectoryEntryType> CreateCanIndirectlyContainComputerTable()
        {
            return new HashSet<ADDirectoryEntryType>(new[]
            {ADDirectoryEntryType.Configuration,
            ADDirectoryEntryType.Container,
            ADDirectoryEntryType.Country,
            ADDirectoryEntryType.Domain,   
            ADDirectoryEntryType.DomainDns,
            ADDirectoryEntryType.Locality,  
            ADDirectoryEntryType.MsmqQueue,
            ADDirectoryEntryType.NtdsService,
            ADDirectoryEntryType.Organization,
            ADDirectoryEntryType.OrganizationalUnit,
            ADDirectoryEntryType.Server,
            ADDirectoryEntryType.ServersContainer,
            ADDirectoryEntryType.SitesContainer,  
            ADDirectoryEntryType.Subnet,
            ADDirectoryEntryType.SubnetContainer,  
            });
        }

        /// <summary>
        /// Exposes the recognised schema class names in the table's own spelling, exactly the names
        /// that map to a known type.
        /// </summary>
        public static IEnumerable<string> DirectoryTypes { get { return _directoryTypeMappings.Keys; } }

        public ADDirectoryEntryModel(DirectoryEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }
            DirectoryEntry = entry;

            ADDirectoryEntryType entryType;

            // A class name missing from the table, for example "computer" or "user", falls back to
            // Unknown instead of throwing.
            if (!_directoryTypeMappings.TryGetValue(DirectoryEntry.SchemaClassName, out entryType))
            {
                entryType = ADDirectoryEntryType.Unknown;
            }

            DirectoryEntryType = entryType;
        }

        /// <summary>
        /// Name and Path read through to the wrapped entry on each access rather than being copied
        /// at construction.
        /// </summary>
        public string Name { get { return DirectoryEntry.Name; } }

        public string Path { get { return DirectoryEntry.Path; } }

        public ADDirectoryEntryType DirectoryEntryType { get; private set; }

        public DirectoryEntry DirectoryEntry { get; private set; }

        public bool CanContainComputer
        {
            get { return _canContainComputer.Contains(DirectoryEntryType); }
        }

        public bool CanIndirectlyContainComputer
        {
            get { return _canIndirectlyContainComputer.Contains(DirectoryEntryType); }
        }

        /// <summary>
        /// Returns the entry's Name, so formatting or listing the model shows that name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
