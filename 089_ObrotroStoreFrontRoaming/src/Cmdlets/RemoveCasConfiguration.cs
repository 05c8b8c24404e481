/*
 * Clears the CAS data in the roaming service's configuration, then saves the roaming service and
 * every store feature in the same IIS site. It does this by replacing the CAS data with a
 * CasConfiguration whose six string fields are all empty. The cmdlet declares no parameters of its
 * own and works on RoamingService. Errors are logged, traced and written as non-terminating errors
 * with the original exception.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// Commands for removing CAS config
    /// </summary>
    [CmdletDescription(Synopsis = "Removes the existing CAS data", DetailedDescription = "Removes the existing CAS data stored in the roaming web.config of your StoreFront deployment.")]
    [CmdletExample(ExampleName = "Display CAS data",
        ExampleCommand = @"Remove-STFCasConfiguration
              Get-STFCasConfiguration",
        ExampleRemarks = @"After running Remove-STFCasConfiguration then Get-STFCasConfiguration should return nothing.")]
    [Cmdlet(VerbsCommon.Remove, "STF" + Noun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class RemoveCasConfiguration : RoamingCmdletBase
    {
        public const string Noun = "CasConfiguration";

        /// <summary>
        /// Process each record
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // A new object replaces the old one rather than emptying it field by field, so any
                // member not set here takes its default value.
                RoamingService.CasConfiguration = new CasConfiguration { CustomerId = "", CwsServiceKey = "", EnablementService = "", EnablementServiceStatus = "", InstanceId = "", Name = "" };
                RoamingService.Save();
                // Stores are found by the roaming service's SiteId and are saved after the roaming
                // service, in the order returned.
                var stores = FrameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(RoamingService.SiteId));
                foreach (var store in stores)
                {
                    store.Save();
                }
            }
            catch (Exception ex)
            {
                LogException(ex, 9, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
