/*
 * Asks Get-DSGallaVikDataModel for one site's settings and turns the first returned object into a
 * DataModel. The constructor fixes the site parameters, CommandText names the cmdlet, and
 * SetResult fills DataModel. GallaVikBL.GetDataModel reads DataModel after running the command.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands
{
    [Localizable(false)]
    public class GetGallaVikDataModelCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetGallaVikDataModelCommand(IISSiteDetails iisSiteDetails)
        {
            // Site id and virtual path together select the site; both are read from
            // iisSiteDetails, so a null argument throws here.
            this.Parameters.Add("SiteID", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public String CommandText
        {
            get
            {
                return "Get-DSGallaVikDataModel";
            }
        }

        public DataModel DataModel { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (PowerShellObjectUtils.HasResult(results))
            {
                // Only the first object is used; any further results are ignored.
                PSObject psObject = results[0];

                DataModel = new DataModel
                {
                    IisSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                    PasswordRequired = GetPasswordRequired(psObject)
                };
            }
            else
            {
                // Reset to null so that an empty result never leaves an earlier model in place.
                DataModel = null;
            }
        }

        private static bool GetPasswordRequired(PSObject psObject)
        {
            return PowerShellObjectUtils.GetBoolMemberValue(psObject, "PasswordRequired");
        }
    }
}
