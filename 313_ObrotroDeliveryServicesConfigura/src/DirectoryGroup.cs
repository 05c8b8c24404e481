/*
 * Copies a directory group's name and description from a GroupDTO and attaches empty application
 * pool and user account lists for callers to fill.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Install.Metadata;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class DirectoryGroup
    {
        private DirectoryGroup() { }

        /// <summary>
        /// A null group throws NullReferenceException because its members are read directly.
        /// </summary>
        public DirectoryGroup(GroupDTO group)
        {
            Name = group.Name;
            Description = group.Description;
            AppPools = new List<AppPoolInfo>();
            UserAccounts = new List<AccountInfo>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public List<AppPoolInfo> AppPools { get; set; } 
        public List<AccountInfo> UserAccounts { get; set; }
    }
}
