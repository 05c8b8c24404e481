/*
 * Finds the directory container where new computer objects are placed in a domain and returns it
 * as an ADDirectoryEntryModel. Run binds by well-known GUID under the domain root, using either
 * the domain passed in or the computer's own domain. On success it rebinds to the plain
 * distinguished-name path. If that fails, GetFallbackEntry repeats the GUID binding against the
 * computer's domain, and that entry is returned without rebinding; if both fail, Run throws
 * InvalidOperationException.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Globalization;
using System.Text;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class GetDefaultComputerOUScript
    {
        private const string NewComputerLocationObjectWellKnownGuid = "aa312825768811d1aded00c04fd8d5cd";
        private const string LdapDomainSegmentFormat = "DC={0}";
        private const string WellKnownGuidBindingFormat = "LDAP://{0}/<WKGUID={1},{2}>";
        private const string DomainRoutedBindingFormat = "LDAP://{0}/{1}";

        /// <summary>
        /// Set by the constructor, or, when empty, filled from the computer's domain on the first
        /// Run and kept for later runs.
        /// </summary>
        private string _domainDnsName;

        public GetDefaultComputerOUScript()
        {}

        public GetDefaultComputerOUScript(ADDomainModel domain)
        {
            _domainDnsName = domain.Name;
        }

        public ADDirectoryEntryModel Run()
        {
            DirectoryEntry entry;
            bool isRoutable = false;

            
            try
            {
                if (string.IsNullOrEmpty(_domainDnsName))
                {
                    _domainDnsName = Domain.GetComputerDomain().Name;
                }
                
                string domainNameString = DomainDnsNameToLdapName(_domainDnsName);

                string newComputerLocationObjectBinding = string.Format(CultureInfo.InvariantCulture, WellKnownGuidBindingFormat,
                                                                        _domainDnsName,
                                                                        NewComputerLocationObjectWellKnownGuid,
                                                                        domainNameString);
                 
                entry = new DirectoryEntry(newComputerLocationObjectBinding);
                // RefreshCache forces the bind. A wrong domain or a missing container therefore
                // throws here and the fallback runs, instead of the failure appearing later on
                // first use.
                entry.RefreshCache();
                isRoutable = true;
            }
            catch (Exception e)
            {
                Logger.TraceInfo("Error occurred obtaining default AD location for new computer objects.\n\n{0}", e);
                entry = GetFallbackEntry();
            }

            if (entry == null)
            {
                throw new InvalidOperationException("entry can not be null");
            }

            // Only the primary binding is rebased; a fallback entry keeps its WKGUID path.
            if (isRoutable)
            {
                entry = ConvertDirectoryEntryPath(entry, _domainDnsName);
            }

            return new ADDirectoryEntryModel(entry);
        }

        private static DirectoryEntry ConvertDirectoryEntryPath(DirectoryEntry directoryEntry, string domainDnsName)
        {
          
            string limitedLdapPath = string.Format(CultureInfo.InvariantCulture, DomainRoutedBindingFormat,
                               domainDnsName,
                               directoryEntry.Properties["distinguishedname"].Value);

            var converted = new DirectoryEntry(limitedLdapPath);

            directoryEntry.Dispose();

            return converted;
        }

        /// <summary>
        /// Ignores any domain given to the constructor and always uses the computer's domain. It
        /// returns null when binding fails, and Run turns that into InvalidOperationException.
        /// </summary>
        private DirectoryEntry GetFallbackEntry()
        {
            DirectoryEntry entry = null;

            try
            {
                string domainDns = Domain.GetComputerDomain().Name;
                string domainNameString = DomainDnsNameToLdapName(domainDns);

                string newComputerLocationObjectBinding = string.Format(CultureInfo.InvariantCulture, WellKnownGuidBindingFormat, 
                                                                        domainDns, 
                                                                        NewComputerLocationObjectWellKnownGuid, 
                                                                        domainNameString);
                entry = new DirectoryEntry(newComputerLocationObjectBinding);
                entry.RefreshCache();

            }
            catch (Exception e)
            {
                Logger.TraceInfo("Error occurred binding to the computers container in the domain\n\n{0}", e);
            }

            return entry;
        }

        /// <summary>
        /// Turns a DNS name into LDAP domain components, so corp.example.com becomes
        /// DC=corp,DC=example,DC=com. Empty segments are dropped, so a trailing dot adds nothing
        /// and an empty name gives an empty string.
        /// </summary>
        private static string DomainDnsNameToLdapName(string domainName)
        {
            var builder = new StringBuilder();
            string[] splitDomainName = domainName.Split(new[] {"."}, StringSplitOptions.RemoveEmptyEntries);

            foreach (var part in splitDomainName)
            {
                if (builder.Length != 0)
                {
                    builder.Append(",");
                }

                builder.AppendFormat(CultureInfo.InvariantCulture, LdapDomainSegmentFormat, part);
            }
                                     
            return builder.ToString();
        }
    }
}
