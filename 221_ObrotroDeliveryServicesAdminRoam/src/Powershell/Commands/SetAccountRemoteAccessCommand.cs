/*
 * Builds a no-result command that sets an account's remote access type via
 * Set-DSGlobalAccountRemoteAccess, keyed by ServiceRef.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountRemoteAccessCommand : PowerShellCommandNoResultBase
    {
        public SetAccountRemoteAccessCommand(string serviceRef, RemoteAccessTypeDto remoteAccessType)
        {
            CommandText = "Set-DSGlobalAccountRemoteAccess";
            Parameters.Add("ServiceRef", serviceRef);
            // The RemoteAccessTypeDto value is passed as is, not turned into a string the way the
            // gateway commands do with ToString.
            Parameters.Add("RemoteAccessType", remoteAccessType);
        }
    }
}
