/*
 * Runs Get-STFPackage and converts each returned PackageInfo into a Package model through the
 * ToPackage extension. That extension sorts plain packages before authentication packages.
 * Packages starts as an empty list, and SetResult replaces it outright rather than appending.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Extensions;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthenticationPackages : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAuthenticationPackages()
        {
            Packages = new System.Collections.Generic.List<Package>();
        }

        #region Implementation of IPowerShellCommand

        public string CommandText
        {
            get { return "Get-STFPackage"; }
        }

        public System.Collections.Generic.IList<Package> Packages { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (PowerShellObjectUtils.HasResult(results))
            {
                // ToList forces the casts before the list overload of ToPackage runs; a BaseObject
                // that is not a PackageInfo throws here.
                Packages = results.Select(result => (PackageInfo) result.BaseObject).ToList().ToPackage();
            }
        }

        #endregion
    }
}
