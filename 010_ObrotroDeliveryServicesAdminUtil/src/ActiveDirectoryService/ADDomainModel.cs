/*
 * Wraps an Active Directory Domain and computes two extras only when first read: the forest name
 * and an ADDirectoryEntryModel for the domain's root entry. Two models are equal when their domain
 * names match, ignoring case.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class ADDomainModel
    {
        /// <summary>
        /// Static, so a single lock is shared by all ADDomainModel instances, while each instance
        /// still builds its own directory entry model.
        /// </summary>
        private static readonly object DirectoryEntryLock = new object();
        private readonly Domain _domain;
        private ADDirectoryEntryModel _directoryEntry;
        private string _forestName;

        public ADDomainModel(Domain domain)
        {
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            _domain = domain;
        }

        public Domain Domain { get { return _domain; } }

        public string Name { get { return _domain.Name; }}

        public string ForestName
        {
            get
            {
                // A failed forest lookup is cached as an empty string, so each instance tries it
                // once and later reads return "" without retrying.
                if (_forestName == null)
                {
                    try
                    {
                        _forestName = _domain.Forest.Name;
                    }
                    catch (Exception)
                    {
                        _forestName = string.Empty;
                    }
                }
                return _forestName;
            }
        }

        public ADDirectoryEntryModel DirectoryEntry
        {   
            get
            {
                // The null check and the assignment both sit inside the lock, so concurrent first
                // reads create only one model per instance.
                lock (DirectoryEntryLock)
                {
                    if (_directoryEntry == null)
                    {
                        _directoryEntry = new ADDirectoryEntryModel(_domain.GetDirectoryEntry());
                    }
                }
                
                return _directoryEntry;
            }
        }

        public override bool Equals(object obj)
        {
            ADDomainModel other = obj as ADDomainModel;
            // Names are compared ignoring case, so "CORP.example.com" equals "corp.example.com"; a
            // null or non-ADDomainModel argument gives false.
            return other != null && _domain.Name.Equals(other._domain.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return _domain.GetHashCode();
        }
    }
}
