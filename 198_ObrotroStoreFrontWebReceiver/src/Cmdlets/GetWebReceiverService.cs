/*
 * Finds Receiver for Web services and writes each one to the pipeline, choosing the lookup by the
 * parameter set that PowerShell bound. The Store set asks StoreManagement for the services tied to
 * a store. The "Receiver" set asks AuthenticationManager for those tied to an authentication
 * service. The default VirtualPath set scans root configuration through a
 * WebReceiverServiceFactory, filtered by site id and, if given, by virtual path. Failures in any
 * branch go to the private LogException, which writes an ObjectNotFound error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.WebReceiver.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Stores;
using Obrotro.StoreFront.Authentication;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    [CmdletDescription("Get Receiver for Web service", "Get the Receiver for Web services that match the supplied IIS site id, virtual path or are connected to the supplied Store or Authentication service.")]
    [CmdletExample(ExampleName = "Get Receiver for Web services", ExampleCommand = "Get-STFWebReceiverService",
        ExampleRemarks = "Get all configured Receiver for Web services.",
        ExampleOutput = "\r\n" +
        "WebReceiver                      : Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiver\r\n" +
        "ServiceId                        : 80fb5f9f-0d10-4cdf-ad1e-d36723afc33a\r\n" +
        "ProducerService                  : Receiver for Web Token Producer\r\n" +
        "ConsumerService                  : Receiver for Web Token Consumer\r\n" +
        "ServiceTokenCertificate          : F968ABF7298DB23DF9B1446C01AE7886F1BD24C9\r\n" +
        "AuthenticationServiceVirtualPath : /Obrotro/StoreAuth\r\n" +
        "StoreServiceVirtualPath          : /Obrotro/Store\r\n" +
        "SiteId                           : 1\r\n" +
        "VirtualPath                      : /Obrotro/StoreWeb\r\n" +
        "FriendlyName                     : /Obrotro/StoreWeb\r\n" +
        "Hmacs                            : {appShortcuts:<HMAC_KEY_PLACEHOLDER>, rfWebGeneric:<HMAC_KEY_PLACEHOLDER>}\r\n" +
        "Certificates                     : {F968ABF7298DB23DF9B1446C01AE7886F1BD24C9, DED6AB26AF47C2A7AD8E33D00924B5019A6AA2AD}\r\n" +
        "TokenManagers                    : {Receiver for Web Token Producer, Receiver for Web Token Consumer}\r\n" +
        "Routing                          : :\r\n" +
        "ServiceRef                       : 1__Obrotro_StoreWeb\r\n" +
        "ConfigurationFile                : C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\web.config\r\n" +
        "TenantId                         : 860e9401-39c8-4f2c-928d-34251102b840")]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low, DefaultParameterSetName = "VirtualPath")]
    [OutputType(typeof(WebReceiverService))]
    [CmdletRelatedCmdlets(typeof(AddWebReceiverService), typeof(RemoveWebReceiverService))]
    public class GetWebReceiverService : SDKCmdletBase
    {
        // These are the parameter set names; they must match the ParameterSetName strings in the
        // attributes and in DefaultParameterSetName, because ProcessRecord compares against them
        // to pick the lookup.
        private const string StoreParamSet = "Store";
        private const string VirtualPathParamSet = "VirtualPath";
        // The authentication set is named "Receiver", so ParameterSetName is compared with that
        // string.
        private const string AuthenticationParamSet = "Receiver";
        private const string Noun = "WebReceiverService";

        public GetWebReceiverService()
        {
            // -1 is the site id handed to the factory when -SiteId is not bound, and it is also
            // the value shown in the error message in that case.
            SiteId = -1;
            // Gives FrameworkManagement a LogException overload of this cmdlet as its exception
            // handler, so exceptions the framework reports are logged and come out as this
            // cmdlet's errors.
            FrameworkManagement.ExceptionHandler = LogException;
        }

        // Belongs to the default set only. ValidateNotNullOrEmpty means a supplied path is never
        // empty, so the IsNullOrEmpty check below only tells whether one was given.
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = false, ParameterSetName = VirtualPathParamSet, HelpMessage = "Virtual path filter")]
        [ValidateNotNullOrEmpty]
        [ValidateVirtualPath]
        public string VirtualPath { get; set; }

        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, ParameterSetName = VirtualPathParamSet, HelpMessage = "IIS site id filter")]
        public long SiteId { get; set; }

        // Mandatory within the Store set and bound by value from the pipeline, so piping store
        // services selects this set and each store is looked up in its own ProcessRecord call.
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = StoreParamSet, HelpMessage = "Store service filter")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        // Not bound from the pipeline, so an authentication service must be passed by name.
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AuthenticationParamSet, HelpMessage = "Authentication service filter")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // VirtualPath and SiteId are traced for every parameter set, even when they play
                // no part in it.
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord VirtualPath: {1}, Site: {2}", CmdletName, VirtualPath, SiteId));
                IEnumerable<WebReceiverService> webReceiverServices;
                
                if (ParameterSetName.Equals(StoreParamSet))
                {
                    StoreManagement storeManagement = new StoreManagement(FrameworkManagement);
                    webReceiverServices = storeManagement.GetStoreWebReceiverServices(StoreService, IisUtilities);
                }
                else if (ParameterSetName.Equals(AuthenticationParamSet))
                {
                    var authenticationManager = new AuthenticationManager(FrameworkManagement);
                    webReceiverServices = authenticationManager.GetAuthenticationWebReceiverServices(AuthenticationService, IisUtilities);
                }
                else
                {
                    // The factory always gets a site id, which is -1 unless one is given; the
                    // virtual path filter is set only when a path was supplied.
                    WebReceiverServiceFactory factory = new WebReceiverServiceFactory(IisUtilities, SiteId);

                    if(!String.IsNullOrEmpty(VirtualPath))
                        factory.VirtualPath = VirtualPath;

                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Site: {1}", CmdletName, SiteId));
                    // Cast is lazy, so a feature that is not a WebReceiverService throws
                    // InvalidCastException during the ForEach below, still inside the try.
                    webReceiverServices = FrameworkManagement.GetRootConfigBasedFeatures(factory).Cast<WebReceiverService>();
                }

                // Results are written one at a time, so services written before a failure stay in
                // the output.
                webReceiverServices.ForEach(WriteObject);
                
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        // This private overload logs under the Web Receiver category, traces the exception, and
        // writes an ObjectNotFound error. The message comes from the WebReceiverServicesNotFound
        // resource, filled with the site id and the original message, and the original exception
        // is kept as the inner exception.
        private void LogException(Exception ex)
        {
            LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory);
            DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
            WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.WebReceiverServicesNotFound, SiteId, ex.Message), ex), ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
        }
    }
}
