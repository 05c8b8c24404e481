/*
 * Collects the objects returned by a PowerShell listing call into DataModel entries, keeping the
 * order in which they came back. GallaVikBL.GetSummaries creates the command, runs it and returns
 * Summaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands
{
    /// <summary>
    /// Lists one summary per site returned by Get-DSGallaVikAuthenticationSummaries, each with its
    /// site, password setting and gateway ids.
    /// </summary>
    [Localizable(false)]
    public class GetGallaVikSummariesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetGallaVikSummariesCommand()
        {
            // Created up front so Summaries is an empty list, not null, when no results arrive.
            this.Summaries = new List<DataModel>();
        }

        public String CommandText
        {
            get { return "Get-DSGallaVikAuthenticationSummaries"; }
        }

        public List<DataModel> Summaries { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            // Adds to the existing list instead of replacing it, so calling SetResult twice on one
            // instance accumulates entries.
            if (PowerShellObjectUtils.HasResult(results))
            {
                // Every object becomes an entry with no de-duplication, so two objects for the
                // same site give two summaries.
                foreach (PSObject psObject in results)
                {
                    Summaries.Add(new DataModel
                    {
                        IisSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                        PasswordRequired = GetPasswordRequired(psObject),
                        GatewayIds = GetGatewayIds(psObject)
                    });
                }
            }
        }

        static private bool GetPasswordRequired(PSObject psObject)
        {
            return PowerShellObjectUtils.GetBoolMemberValue(psObject, "PasswordRequired");
        }

        static private List<String> GetGatewayIds(PSObject psObject)
        {
            // ToList gives each model its own new list of gateway ids.
            return PowerShellObjectUtils.GetMemberValues<String>(psObject, "GatewayIds").ToList();
        }
    }
}
