/*
 * A cmdlet that lists IIS application pools from a factory-created manager and writes each pool to
 * the pipeline, optionally narrowed to one name.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Gets a list of application pools
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSApplicationPool")]
    public class GetDSApplicationPools : PSCmdlet
    {
        private const string ApplicationPoolsNoun = "DSApplicationPool";

        /// <summary>
        /// The name of the application pool
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        public string Name { get; set; }


        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                // With no Name every pool is written. Otherwise names are compared ordinally,
                // ignoring case, so "DefaultAppPool" matches "defaultapppool".
                foreach (var applicationPool in iisManager.ApplicationPools.Where(applicationPool => Name == null || Name.Equals(applicationPool.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    WriteObject(applicationPool);
                }
            }
            catch (Exception e)
            {
                // A failure becomes a non-terminating error whose id is the full name of the
                // exception type; pools already written stay in the output.
                var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(errorRecord);
            }
        }
    }
}
