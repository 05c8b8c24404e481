/*
 * Reports whether the current user belongs to an Active Directory domain: it asks for the user's
 * current domain and treats success as membership.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class DomainMembershipScript
    {
        public bool Run()
        {
            bool isDomainMembership;

            try
            {
                Logger.TraceInfo("User Domain Name: {0}", Environment.UserDomainName);
                Logger.TraceInfo("User Name: {0}", Environment.UserName);
                Logger.TraceInfo("Machine Name: {0}", Environment.MachineName);

                Logger.TraceInfo("Querying user domain...");
                // Domain.GetCurrentDomain throws when the user's domain cannot be resolved or
                // reached, which sends control to the catch block. The returned name is only
                // logged.
                var userDomainName = System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain().Name;

                Logger.TraceInfo("Current User Domain : {0}", userDomainName);
                
                isDomainMembership = true;
            }
            catch (Exception e)
            {
                // Every failure, whatever its cause, yields false instead of propagating.
                Logger.TraceInfo("Failed to obtain user domain. Assuming non domain user");
                Logger.TraceInfo("AD Error: {0}", e);
                isDomainMembership = false;
            }

            Logger.TraceInfo("Does current user have valid domain membership?");
            Logger.TraceInfo(isDomainMembership ? "Yes" : "No");

            return isDomainMembership;
        }
    }
}
