using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Commands
{
    /// <summary>
    /// Reads the explicit settings of the authentication service at the IIS site; DataModel is null
    /// when the module answers nothing.
    /// </summary>
    [Localizable(false)]
    public class GetExplicitCommonDataModelCommand : PowerShellCommandBase, IPowerShellCommand
    {
        private readonly IISSiteDetails iisSiteDetails;

        public GetExplicitCommonDataModelCommand(IISSiteDetails iisSiteDetails)
        {
            this.iisSiteDetails = iisSiteDetails;
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText => "Get-DSExplicitCommonDataModel";

        public ExplicitCommonModel DataModel { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            DataModel = null;
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            var result = results[0];
            DataModel = new ExplicitCommonModel
            {
                IisSiteDetails = iisSiteDetails,
                DefaultDomain = result.GetStringMemberValue("DefaultDomain"),
                ShowDomainField = result.GetBoolMemberValue("ShowDomainField"),
                PasswordOptions = new PasswordOptions
                {
                    AllowUserToChangePassword = PowerShellObjectUtils.GetEnumValue<PasswordChangeOption>(result, "AllowUserToChangePassword"),
                    PasswordExpiryWarningOption = PowerShellObjectUtils.GetEnumValue<PasswordExpiryWarningOption>(result, "PasswordExpiryWarningOption"),
                    PasswordExpiryWarningPeriod = result.GetIntMemberValue("PasswordExpiryWarningPeriod")
                }
            };
            DataModel.Domains.AddRange(result.GetMemberValues<object>("Domains").Select(Convert.ToString));
        }
    }

    /// <summary>
    /// Writes the password change and expiry warning options of the authentication service at the IIS site.
    /// </summary>
    [Localizable(false)]
    public class UpdatePasswordOptionsCommand : PowerShellCommandNoResultBase
    {
        public UpdatePasswordOptionsCommand(IISSiteDetails iisSiteDetails, PasswordOptions passwordOptions)
        {
            CommandText = "Update-DSExplicitCommonPasswordOptions";
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("AllowUserToChangePassword", passwordOptions.AllowUserToChangePassword.ToString());
            Parameters.Add("PasswordExpiryWarningOption", passwordOptions.PasswordExpiryWarningOption.ToString());
            Parameters.Add("PasswordExpiryWarningPeriod", passwordOptions.PasswordExpiryWarningPeriod);
        }
    }

    /// <summary>
    /// Writes the trusted domains, the default domain and whether the logon page shows the domain field.
    /// </summary>
    [Localizable(false)]
    public class UpdateDomainsCommand : PowerShellCommandNoResultBase
    {
        public UpdateDomainsCommand(IISSiteDetails iisSiteDetails, List<string> domains, string defaultDomain, bool showDomainField)
        {
            CommandText = "Update-DSExplicitCommonDomains";
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("Domains", domains.ToArray());
            Parameters.Add("DefaultDomain", defaultDomain);
            Parameters.Add("ShowDomainField", showDomainField);
        }
    }
}
