/*
 * Builds a no-result command that calls Set-DSGlobalAccountReceiverObrotroUpdates with a
 * ServiceRef and a list of plugin IDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountReceiverObrotroUpdaterCommand : PowerShellCommandNoResultBase
    {
        public SetAccountReceiverObrotroUpdaterCommand(string serviceRef, IEnumerable<Guid> pluginIds)
        {
            CommandText = "Set-DSGlobalAccountReceiverObrotroUpdates";
            Parameters.Add("ServiceRef", serviceRef);
            // Each Guid becomes its default ToString text of hyphen-grouped hex digits. The list
            // is built here, so pluginIds is enumerated once, at construction.
            Parameters.Add("Plugins", new List<string>(pluginIds.Select(id => id.ToString())));
        }
    }
}
