/*
 * Runs Get-DSCertificateMemberThumbprints and turns the hashtable it returns into a map from
 * lower-cased cluster member hostname to certificate thumbprint, which ConfigurationReaderBL
 * caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;


namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public  class GetCertificateMemberThumbprints : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays null until SetResult receives at least one result object.
        /// </summary>
        public Dictionary<string, string> ClusterMembers { get; private set; }
 
        public string CommandText {
            get { return "Get-DSCertificateMemberThumbprints"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (results.Count > 0)
            {
                ClusterMembers = new Dictionary<string, string>();  
                // Only the first result object is read, and its CertificateThumbprints property
                // must hold a Hashtable or the cast throws.
                var certsMembers = results[0].Members["CertificateThumbprints"];
                var memberThumbprints = (Hashtable)certsMembers.Value; 
                foreach (DictionaryEntry memberThumbprint in memberThumbprints)
                {
                    // Keys are lower-cased so that lookups can ignore case, so HostA is stored as
                    // hosta; two keys that lower to the same text make Add throw.
                    ClusterMembers.Add(memberThumbprint.Key.ToString().ToLower(), memberThumbprint.Value.ToString());
                }
            }
        }
    }
}
