using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    /// <summary>
    /// Wraps Save-STFService, which writes the given web site object back to its configuration.
    /// </summary>
    [Localizable(false)]
    public class SaveWebReceiverObject : PowerShellCommandBase, IPowerShellCommand
    {
        public SaveWebReceiverObject(WebReceiverService webReceiverService)
        {
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }

            Parameters.Add("InputObject", webReceiverService);
        }

        public string CommandText { get { return "Save-STFService"; } }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
