/*
 * Creates a Receiver for Web service at a virtual path in an IIS site, binds it to an existing
 * Store service, and outputs the new service object. ProcessRecord first checks that the store
 * belongs to the same site, then asks ShouldProcess and confirms the virtual path is free.
 * WebReceiverServiceInstaller then builds the service from the base class's framework,
 * certificate, security group and IIS helpers. Afterwards StoreManagement sets the store's
 * endpoints to the new service and the store is saved. Any failure is reported as a
 * non-terminating error that names the virtual path.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.WebReceiver.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Stores;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{   
    [CmdletDescription("Create a new Receiver for Web service", "Create and configure a new Receiver for Web service.")]
    [CmdletExample(ExampleName = "Create new Receiver for Web service", ExampleCommand = "$storeService = Get-STFStoreService\r\n$rfw = Add-STFWebReceiverService -VirtualPath /Obrotro/Receiver -StoreService $storeService",
        ExampleRemarks = "Create a new Receiver for Web service at the virtual path /Obrotro/Receiver using the only configured Store service.")]
    [Cmdlet(VerbsCommon.Add, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [OutputType(typeof(WebReceiverService))]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverService), typeof(RemoveWebReceiverService))]
    public class AddWebReceiverService : SDKInstallCmdletBase
    {
        /// <summary>
        /// Joined with "STF" in the Cmdlet attribute, this gives the command name
        /// Add-STFWebReceiverService.
        /// </summary>
        private const string Noun = "WebReceiverService";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Site virtual path")]
        [ValidateNotNull]
        [ValidateVirtualPath]
        public string VirtualPath { get; set; }

        /// <summary>
        /// Not mandatory; when it is omitted, the default set in the constructor stays.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "IIS site id")]
        public long SiteId { get; set; }

        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service to use")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        //This parameter is not used anymore.
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable the classic Receiver experience. The classic experience is no longer supported. Defaulting to the unified experience to maintain compatibility with legacy scripting.")]
        public bool ClassicReceiverExperience { get; set; }

        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Friendly name to identify the Receiver for Web service")]
        [ValidateNotNull]
        public string FriendlyName { get; set; }

        public AddWebReceiverService()
        {
            // PowerShell binds parameters after it constructs the cmdlet, so this default from
            // FrameworkManagement holds only when -SiteId is not given; a supplied value
            // overwrites it.
            SiteId = FrameworkManagement.GetDefaultIISSiteID();
        }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer(CmdletName))
            {
                try
                {
                    // This check runs before ShouldProcess, so a store from another site fails
                    // even with -WhatIf; for example, a store in site 1 with -SiteId 2 throws
                    // here, and the catch wraps the exception.
                    if (StoreService.SiteId != SiteId)
                        throw new Exception("Site Id for Store Service does not match Id specified.");

                    // Check user approval
                    if (!ShouldProcess(VirtualPath))
                        return;

                    // The flag is kept only for old scripts: a true value raises a warning and is
                    // reset to false, so every later use of the flag sees false.
                    if (ClassicReceiverExperience)
                    {
                        WriteWarning("The classic experience is no longer supported. Defaulting to the unified experience to maintain compatibility with legacy scripting.");
                        ClassicReceiverExperience = false;
                    }

                    IisUtilities.VerifyVirtualPathFree(VirtualPath, SiteId);

                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord VirtualPath: {1}, Site: {2}", CmdletName, VirtualPath, SiteId));

                    WebReceiverServiceInstaller installer =
                        new WebReceiverServiceInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement, IisUtilities);

                    // A missing or empty FriendlyName falls back to "Store Receiver".
                    var webReceiverService = string.IsNullOrEmpty(FriendlyName)
                                            ? installer.AddReceiverForWebService(StoreService, SiteId, VirtualPath, "Store Receiver", ClassicReceiverExperience)
                                            : installer.AddReceiverForWebService(StoreService, SiteId, VirtualPath, FriendlyName, ClassicReceiverExperience);

                    StoreManagement storeManagement = new StoreManagement(FrameworkManagement);
                    
                    // Because the flag was reset above, this branch runs on every call that gets
                    // this far.
                    if (!ClassicReceiverExperience)
                    {
                        // The endpoints are changed on the in-memory StoreService and then saved.
                        // The web receiver was already created by the installer, so a failure here
                        // reaches the catch after the new service exists.
                        storeManagement.SetReceiverEndpoints(StoreService, webReceiverService);
                        StoreService.Save();
                    }

                    WriteObject(webReceiverService);

                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
                }
                catch (Exception ex)
                {
                    LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory);
                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                    // The error message comes from the NewWebReceiverServiceError resource, filled
                    // with the virtual path and the original message, and the original exception
                    // is kept as the inner exception.
                    WriteError(new ErrorRecord(
                        new Exception(string.Format(Properties.Resources.NewWebReceiverServiceError, VirtualPath, ex.Message), ex),
                        ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
