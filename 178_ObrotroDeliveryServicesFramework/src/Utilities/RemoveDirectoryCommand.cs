using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Utilities
{
    /// <summary>
    /// Remove all files and subfolders that the specified path points at. Path must point at folder that contains no
    /// files with exclusive access. In other words, all DS features must be uninstalled prior to invoking this
    /// command.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, RemoveDirectoryCommand.Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDirectoryCommand : DSCmdletBase
    {
        /// <summary>
        /// What the cmdlet acts on in powershell.
        /// </summary>
        public const string Noun = "DSDirectory";

        /// <summary>
        /// Directory to remove.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string Path { get; set; }

        /// <summary>
        /// The record processing method.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Post the function we're performing
            string function = string.Format("{0}_{1}", VerbsCommon.Remove, Noun);

            // Tracer
            using (CreateCmdletTracer(function))
            {
                // A missing folder is treated as success with no error written, so repeated runs
                // are harmless.
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(this.Path);
                if (!di.Exists)
                {
                    // No directory to remove
                    return;
                }

                try
                {
                    // Check whether we can get exclusive access to the files.
                    string file;
                    // Every file is checked before anything is deleted, so a single locked file
                    // leaves the whole tree in place rather than half removed.
                    if (!FileUtilities.CanGetExclusiveAccess(di, out file))
                    {
                        // Trace and throw. We won't really do much with this, but it's better than letting
                        // the .Delete throw whatever generic exception it is.
                        TraceLine("Unable to get exclusive access to {0} due to file {1}", this.Path, file);
                        // Thrown only to be caught just below, which gives the error record a
                        // specific type name to report.
                        throw new CannotGetExclusiveAccessException() { FolderName = this.Path, FileName = file };
                    }

                    // All is well.
                    di.Delete(true);
                }
                catch (Exception ex)
                {
                    // Failures are written as non-terminating errors, so piped paths after a
                    // failing one are still processed.
                    TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, Noun, ex);
                    this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
