/*
 * Reports whether the local computer is joined to a domain by calling NetGetJoinInformation
 * through NativeMethods and checking the join status it returns.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class ComputerDomainMembershipScript
    {
        public bool Run()
        {
            bool isDomainMembership;

            try
            {
                Logger.TraceInfo("Querying machine domain...");

                NativeMethods.NetJoinStatus joinstatus;

                IntPtr bufPtr;

                // A null server name queries the local computer. The call hands back a name
                // buffer, which is freed straight after because only the join status is used.
                int result = NativeMethods.NetGetJoinInformation(null, out bufPtr, out joinstatus);

                if (bufPtr != IntPtr.Zero)
                {
                    NativeMethods.NetApiBufferFree(bufPtr);
                }

                isDomainMembership = result != 0 || joinstatus == NativeMethods.NetJoinStatus.NetSetupDomainName;
            }
            catch (Exception e)
            {
                // Any exception is logged and treated as a workgroup machine, so Run reports false
                // instead of throwing.
                Logger.TraceInfo("Failed to obtain computer domain. Assuming workgroup machine");
                Logger.TraceInfo("AD Error: {0}", e);
                isDomainMembership = false;
            }

            Logger.TraceInfo("Does current machine have valid domain membership?");
            Logger.TraceInfo(isDomainMembership ? "Yes" : "No");

            return isDomainMembership;
        }
    }
}
