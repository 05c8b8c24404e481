/*
 * A cmdlet that asks a factory-created IIS manager whether a virtual path on a given site is free
 * and writes the manager's answer to the pipeline unchanged.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Determines if a virtual path is free (available to use)
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSCanCreateWebApp")]
    public class GetDSCanCreateWebApp : PSCmdlet
    {
        #region Protected Fields ############################################

        protected const string VirtualPathFreeNoun = "DSCanCreateWebApp";

        #endregion

        #region Public Properties ############################################

        /// <summary>
        /// SiteId to check
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false)]
        public long SiteId { get; set; }

        /// <summary>
        /// Virtual path to check
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }

        #endregion

        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                // SiteId and VirtualPath are passed on as given. Apart from the non-empty check on
                // the path, the cmdlet does no checks of its own and leaves range and format rules
                // to CheckIfVirtualPathIsFree.
                WriteObject(iisManager.CheckIfVirtualPathIsFree(SiteId, VirtualPath));
            }
            catch (Exception e)
            {
                // On any exception nothing is written to the output; there is only a
                // non-terminating error named after the exception type.
                var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(errorRecord);

            }
        }
    }
}
