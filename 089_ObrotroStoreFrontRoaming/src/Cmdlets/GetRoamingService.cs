/*
 * Looks up the roaming service features of an IIS site and writes each one to the pipeline. SiteId
 * is passed to RoamingServiceFactory, and FrameworkManagement.GetRootConfigBasedFeatures returns
 * the matching features; when none are found nothing is written. A failure is logged, traced and
 * reported as an ObjectNotFound error that keeps the original exception as its inner exception.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Roaming.Properties;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// Roaming service retrieval
    /// </summary>
    [CmdletDescription("Get the Roaming Service", "Get the Roaming Service. The Roaming Service is where the list of global gateways, account and service records and account redirect rules are configured.")]
    [CmdletExample(ExampleName = "Get the Roaming Service", ExampleCommand = "Get-STFRoamingService", ExampleRemarks = "Get the roaming service",
        ExampleOutput =
            "Roaming           : Gateways:0, Data:2, Accounts:0, Records:0, Beacons:Internal:0, External:0\r\nSiteId            : 1\r\nVirtualPath       : /Obrotro/Roaming\r\nFriendlyName      : RoamingFeature\r\nName              : Roaming\r\nHmacs             : {}\r\nCertificates      : {5B9386733F1227C4B1104E6AEB55DBEE9A16B304}\r\nTokenManagers     : {Roaming Consumer}\r\nRouting           : :\r\nServiceRef        : 1__Obrotro_Roaming\r\nPhysicalPath      : C:\\inetpub\\wwwroot\\Obrotro\\Roaming\r\nConfigurationFile : C:\\inetpub\\wwwroot\\Obrotro\\Roaming\\web.config\r\nTenantId          : 860e9401-39c8-4f2c-928d-34251102b840"
        )]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(RoamingService))]
    public class GetRoamingService : SDKCmdletBase
    {
        private const string Noun = "RoamingService";

        /// <summary>
        /// Constructor
        /// </summary>
        public GetRoamingService()
        {
            // This is set before parameter binding, so when -SiteId is omitted the factory
            // receives -1 rather than the long default of 0.
            SiteId = -1;
        }

        /// <summary>
        /// The IIS site Id
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS Site to which the Roaming service should belong")]
        public long SiteId { get; set; }

        /// <summary>
        /// Processes the record
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord", CmdletName));
                var factory = new RoamingServiceFactory(SiteId);
                var roamingServices = FrameworkManagement.GetRootConfigBasedFeatures(factory);
                // Each feature is written separately, so several matches appear as several output
                // objects.
                roamingServices.ForEach(WriteObject);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));

            }
            catch (Exception ex)
            {
                LogException(ex, 2, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The message comes only from the RoamingServiceNotFoundError resource, whatever
                // the cause. The original exception travels as the inner exception, and its full
                // type name is the error id.
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.RoamingServiceNotFoundError), ex), ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }
    }
}
