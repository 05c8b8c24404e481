/*
 * Reads the roaming site summary through Get-DSRoamingServiceSummary. It copies the URL, service
 * ID, HTTPS flag, IIS site details and two certificates from the returned object into a
 * RoamingSiteSummary.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetRoamingServiceSummaryCommand : PowerShellCommandWithResultBase
    {
        public GetRoamingServiceSummaryCommand()
        {
            CommandText = "Get-DSRoamingServiceSummary";
            Summary = null;
        }

        public RoamingSiteSummary Summary { get; private set; }

        protected override void ExtractResult(PSObject psObject)
        {
            // Both certificates are read up front so that each can be null-checked. A missing
            // value becomes a null Certificate property rather than a Certificate built around
            // null.
            var serviceTokenCertificate = psObject.GetCertificateValue("ServiceTokenCertificate");
            var iisCertificate = psObject.GetCertificateValue("IISCertificate");

            var result = new RoamingSiteSummary
            {
                Url = psObject.GetStringValue("Url"),
                IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                IISCertificate = iisCertificate == null ? null : new Certificate(iisCertificate),
                ServiceId = psObject.GetStringValue("ServiceId"),
                ServiceTokenCertificate = serviceTokenCertificate == null ? null : new Certificate(serviceTokenCertificate),
                ServiceTokenCertificateId = psObject.GetStringValue("ServiceTokenCertificateId"),
                UseHttps = psObject.GetBoolValue("UseHttps")
            };

            // Summary is assigned only after the object is fully built, and it stays null before
            // ExtractResult runs.
            Summary = result;
        }
    }
}
