/*
 * Builds a CEIP bundle and optionally saves it to OutputPath, as a cmdlet whose streaming and
 * parallel-collection switches default to the CEIP configuration. Once the output path passes
 * validation, the work runs on a background task that reports through a ProgressUpdater, while the
 * pipeline thread shows progress and waits. Any failure is unwrapped to its innermost exception
 * and written as a non-terminating error.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;
using Telemetry;

namespace TelemetryModule.Commands
{
    [Cmdlet(VerbsLifecycle.Start, "ObrotroCeipUpload", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class StartObrotroCeipUpload : CmdletBase
    {
        /// <summary>
        /// Both defaults are read from CeipConfiguration when the object is created. Passing
        /// -Streaming:$false or -ParallelCollection:$false overrides them.
        /// </summary>
        private bool streaming = CeipConfiguration.IsStreamingEnabled;
        private bool parallelCollection = CeipConfiguration.IsParallelCollection;

        /// <summary>
        /// Property that stores output path parameter.
        /// </summary>
        [Parameter(
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "SaveToPackage")]
        public string OutputPath { get; set; }

        /// <summary>
        /// Property that sets Streaming parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
            ]
        public SwitchParameter Streaming
        {
            get { return streaming; }
            set { streaming = value; }
        }

        /// <summary>
        /// Property that sets parallel collection parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
            ]
        public SwitchParameter ParallelCollection
        {
            get { return parallelCollection; }
            set { parallelCollection = value; }
        }

        protected override void ProcessRecord()
        {
            if (!ValidateOutputPath(OutputPath))
            {
                return;
            }

            ProgressRecord progress = new ProgressRecord(1, "Operation", "0% Finished");
            ProgressUpdater progressUpdater = new ProgressUpdater(progress, this);
            TelemetryCoordinator coordinator = new TelemetryCoordinator();
            try
            {
                Task t = Task.Factory.StartNew(
                   () =>
                   {
                       // The third argument is always null in this cmdlet.
                       coordinator.StartCeipBundle(progressUpdater, OutputPath, null, streaming, parallelCollection);
                   }
                   );

                progressUpdater.ShowProgress();
                // Wait rethrows a task failure wrapped in an AggregateException.
                t.Wait();
            }
            catch (Exception ex)
            {
                // Unwraps to the root cause so the error message is the underlying one.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                ErrorRecord er = new ErrorRecord(ex, null,
                           ErrorCategory.InvalidOperation,
                           null)
                { ErrorDetails = new ErrorDetails(ex.Message) };
                WriteError(er);
            }

            base.ProcessRecord();
        }
    }
}
