/*
 * Two PowerShell cmdlets wrap the StoreFront check: Invoke-StoreFrontCheck runs a new
 * StoreFrontCheck and outputs what Run returns, and Convert-StoreFrontCheck passes a mandatory
 * CheckStatus sequence to StoreFrontCheckOP.Convert. Both turn any exception into a terminating
 * error with id "1".
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Text;
using Obrotro.SmartChecks.Core;
using Microsoft.Web.Administration;
using Obrotro.SmartChecks.CheckObjectModel;

namespace Obrotro.SmartChecks.StoreFrontCheck
{
    [Cmdlet(VerbsLifecycle.Invoke,"StoreFrontCheck")]
    public class InvokeStoreFrontCheckCommand : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            try
            {
                // A fresh check object is built on each ProcessRecord call, so no state carries
                // over between pipeline records.
                WriteObject(new StoreFrontCheck().Run());
            }
            catch (Exception e)
            {
                // ThrowTerminatingError stops the whole command instead of writing a
                // non-terminating error and continuing.
                ErrorRecord errorRecord = new  ErrorRecord(e, 1.ToString(), ErrorCategory.InvalidOperation, this);

                ThrowTerminatingError(errorRecord);
            }
        }
    }

    /// <summary>
    /// Server Role StoreFront Converter.
    /// </summary>
    [Cmdlet(VerbsData.Convert, "StoreFrontCheck")]
    public class ConvertStoreFrontCheckCommand : PSCmdlet
    {
        /// <summary>
        /// CheckStatus sequence.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public IEnumerable<CheckStatus> CheckStatusSequence { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // WriteObject is called without enumeration, so the converted result reaches the
                // pipeline as a single object.
                WriteObject(new StoreFrontCheckOP().Convert(CheckStatusSequence));
            }
            catch (ArgumentException argumentEx)
            {
                // ArgumentException must be caught before the general Exception handler so bad
                // input is reported as InvalidArgument rather than InvalidOperation.
                var categoryName = ErrorCategory.InvalidArgument;
                var errorRecord = new ErrorRecord(
                    argumentEx, // Exception Object 
                    1.ToString(),   // Error Id   
                    categoryName,    // Error Category
                    this);

                ThrowTerminatingError(errorRecord);
            }
            catch (Exception e)
            {
                var categoryName = ErrorCategory.InvalidOperation;

                ErrorRecord errorRecord = new ErrorRecord(e, 1.ToString(), categoryName, this);

                ThrowTerminatingError(errorRecord);
            }
        }

    }
}
