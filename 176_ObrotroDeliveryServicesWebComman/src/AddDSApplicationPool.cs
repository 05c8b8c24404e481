/*
 * A PowerShell cmdlet that asks a factory-created IIS manager to create an application pool with
 * the given name, account and optional password. If the new pool reports that it runs under the
 * app pool identity, the cmdlet restarts the Application Host Helper Service through
 * WebDeploymentExtensions and traces each step. For any other account it returns right after
 * creation. Any exception is traced and reported as a non-terminating error instead of being
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Creates an application pool
    /// </summary>
    [Cmdlet(VerbsCommon.Add, "DSApplicationPool")]
    public class AddDSApplicationPool : DSCmdletBase
    {
        internal const string ApplicationPoolNoun = "DSApplicationPool";

        /// <summary>
        /// Name of application pool to create
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Account the application pool runs as
        /// </summary>
        [Parameter(Position = 2, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Account { get; set; }

        /// <summary>
        /// Password of the account
        /// </summary>
        [Parameter(Position = 3, Mandatory = false)]
        public string Password { get; set; }

        /// <summary>
        /// Create application pool
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is keyed on the account and is disposed when the block exits, including
            // on the early return below.
            using (CreateCmdletTracer(Account))
            {
                try
                {
                    var iisManager = IisManagerFactory.Create();
                    IAppPool appPool = iisManager.CreateAppPool(Name, Account, Password);
                    // Only pools that run as the app pool identity lead to the helper service
                    // restart; any other account ends the record here.
                    if (!appPool.IsAppPoolIdentity())
                    {
                        return;
                    }

                    Trace.WriteLine("The Application Pool is using the App Pool Identity, restart the Application Host Helper Service...");
                    WebDeploymentExtensions.RestartApplicationHostHelperService();
                    Trace.WriteLine("The Application Host Helper Service has been restarted.");
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("The following error occurred: {0}", e));
                    // The error is non-terminating, so the pipeline goes on with later records,
                    // and the full name of the exception type becomes the error id.
                    WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
