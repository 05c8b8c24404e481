/*
 * Implements the Get-STFStoreService cmdlet, which writes StoreService objects to the PowerShell
 * pipeline. Which parameter set is active decides the lookup: a Web Receiver service is resolved
 * through StoreManagement, an Authentication service through AuthenticationManager, and otherwise
 * a StoreServiceFactory built from SiteId and an optional VirtualPath is queried through
 * FrameworkManagement. The constructor registers the private LogException as the framework's
 * exception handler, so framework failures and exceptions caught in ProcessRecord are reported the
 * same way: logged, traced and written as a non-terminating ObjectNotFound error.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Authentication;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Validation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Stores.Properties;
using System;
using System.Management.Automation;
using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    /// Gets a StoreService based on the supplied parameters
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "STFStoreService", ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = false, DefaultParameterSetName = "VirtualPath")]
    [CmdletDescription("Gets the StoreFront Store Services matching the supplied parameter criteria.", "StoreFront Store Services are deployed to specific IIS virtual paths and sites. The command will return all Store Services if no IIS VirtualPath or SiteId is specified." +
        "StoreFront Stores aggregate desktops and applications, making them available to users.")]
    [CmdletRelatedCmdlets(typeof(AddStoreService), typeof(RemoveStoreService), typeof(SetStoreService))]
    [OutputType(typeof(StoreService))]
    [CmdletExample(ExampleName = "Get all Stores", ExampleCommand = "Get-STFStoreService", ExampleRemarks = "Gets all Stores on the StoreFront server.")]
    [CmdletExample(ExampleName = "Get Specific Store", ExampleCommand = "Get-STFStoreService -VirtualPath /Obrotro/Store", ExampleRemarks = "Get the Store at the /Obrotro/Store IIS Virtual Path.")]
    public class GetStoreService : SDKCmdletBase
    {
        /// <summary>
        /// These set names must match the literals compared against ParameterSetName in
        /// ProcessRecord; VirtualPath is also the cmdlet's default set, so a call with no
        /// parameters takes that branch.
        /// </summary>
        private const string AuthenticationParamSet = "Authentication";

        private const string VirtualPathParamSet = "VirtualPath";

        private const string ReceiverParamSet = "Receiver";

        private const string Noun = "StoreService";

        public GetStoreService()
            : base()
        {
            // When -SiteId is omitted, this -1 is passed unchanged to the StoreServiceFactory
            // constructor.
            this.SiteId = -1;
            // This must be assigned before ProcessRecord runs so that errors raised inside the
            // framework go through the same reporting path as caught exceptions.
            FrameworkManagement.ExceptionHandler = LogException;
        }

        /// <summary>
        /// Gets or sets the virtual path of the Store which should be returned
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = false, ParameterSetName = VirtualPathParamSet, HelpMessage = "Virtual path of the Store to return")]
        [ValidateNotNullOrEmpty]
        [ValidateVirtualPath]
        public string VirtualPath { get; set; }

        /// <summary>
        /// Gets or sets the Site ID of the Site hosting the Store Service which should be returned.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, ParameterSetName = VirtualPathParamSet, HelpMessage = "The IIS Site to which the Store should belong")]
        public long SiteId { get; set; }

        /// <summary>
        /// Gets or sets the Authentication Service
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = AuthenticationParamSet, HelpMessage = "Stores used by an Authentication service")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Gets or sets the Web Receiver Service
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ReceiverParamSet, HelpMessage = "Stores used by a Web Receiver service")]
        [ValidateNotNull()]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// This runs once per pipeline record, and AuthenticationService is ValueFromPipeline, so
        /// each piped authentication service produces its own set of stores.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine("{0}::ProcessRecord VirtualPath: {1}, Site: {2}", this.CmdletName, this.VirtualPath, this.SiteId);

                if (ParameterSetName.Equals(ReceiverParamSet))
                {
                    StoreManagement storeManagement = new StoreManagement(this.FrameworkManagement);

                    StoreService storeService = storeManagement.GetReceiverStoreService(WebReceiverService);
                    // A receiver with no matching store writes nothing and raises no error.
                    if (null != storeService)
                    {
                        this.WriteObject(storeService);
                    }
                }
                else if (ParameterSetName.Equals(AuthenticationParamSet))
                {
                    var authenticationManager = new AuthenticationManager(this.FrameworkManagement);

                    // ForEach(WriteObject) emits each store as a separate pipeline object instead
                    // of one collection.
                    authenticationManager.GetAuthenticationStoreServices(AuthenticationService).ForEach(WriteObject);
                }
                else
                {
                    StoreServiceFactory storeServiceFactory = new StoreServiceFactory(this.SiteId);

                    // ValidateNotNullOrEmpty already rejects an empty value that is supplied, so
                    // this check only skips the case where -VirtualPath was omitted, leaving the
                    // factory's path unset, so the lookup is narrowed by SiteId alone.
                    if (!string.IsNullOrEmpty(VirtualPath))
                    {
                        storeServiceFactory.VirtualPath = VirtualPath;
                    }

                    this.FrameworkManagement.GetRootConfigBasedFeatures(storeServiceFactory).ForEach(WriteObject);
                }

                TraceLine("{0}::ProcessRecord Completed", this.CmdletName);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so a failure for one record becomes a
                // non-terminating error and later pipeline records are still processed.
                LogException(ex);
            }
        }

        private void LogException(Exception ex)
        {
            base.LogException(ex, CmdletConstants.StoreService, CmdletConstants.StoreFrontCategory, false);

            TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, ex);

            // The resource message is formatted with the original message, and the original
            // exception is kept as the inner exception; its type's full name becomes the error ID.
            // The target object is null.
            WriteError(new ErrorRecord(new Exception(string.Format(Resources.StoreServiceNotFoundError, ex.Message), ex), ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
        }
    }
}
