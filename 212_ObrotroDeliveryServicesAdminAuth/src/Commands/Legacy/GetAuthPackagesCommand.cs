/*
 * Runs Get-DSAuthenticationPackages with no parameters and passes its output to PackagesParser,
 * which produces the parsed, sorted packages.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands.Legacy
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class GetAuthPackagesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get
            {
                return "Get-DSAuthenticationPackages";
            }
        }

        public IList<Package> Packages { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            // A null results collection, or one that HasResult reports as empty, yields an empty
            // list instead of null, so Packages can be enumerated without a null check once
            // SetResult has run.
            Packages = results != null && results.HasResult() ? PackagesParser.Parse(results.ToArray()) : new List<Package>();
        }
    }
}
