/*
 * Runs Get-STFDeployment and keeps only output objects whose underlying type is exactly
 * StoreFrontDeployment. It then logs how many it found.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    public class GetStoreFrontDeploymentsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public Collection<StoreFrontDeployment> StoreFrontDeployments { get; private set; }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-STFDeployment"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Created before the result check, so the collection is empty rather than null after
            // SetResult with no output. FrameworkBL reads its Count directly.
            StoreFrontDeployments = new Collection<StoreFrontDeployment>();

            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // This is an exact type comparison, so other output objects and any subclass instances
            // are skipped.
            foreach (PSObject psObject in results.Where((psObject) => psObject.BaseObject.GetType() == typeof(StoreFrontDeployment)))
            {
                StoreFrontDeployments.Add(psObject.BaseObject as StoreFrontDeployment);
            }

            Logger.TraceInfo("Get-STFDeployment command returned {0} Deployments", StoreFrontDeployments.Count);
        }
        #endregion
    }
}
