using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telemetry.NamedPipeWrapper;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Telemetry.Collection
{
    [Export(typeof (ICollector))]
    public class TraceCollector : ICollector
    {
        public const string CollectorId = "trace";
        private const int CollectionTimeOutMilliSec = 600000; // timeout after 10 minutes

        public string ServerPipeName { get; set; } = Configuration.Current.AotProcessNamedPipeName;

        public string CollectorID => CollectorId;

        public string ZipEntryName => "traces.json";

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        /// <summary>
        /// This will invoke the Trace collectors api to stop the current tracesession, and add the captured files to the packageWriter.
        /// </summary>
        public void collectAOTAndWriteTraceFiles(PackageContext context, IPackageWriter packageWriter, int traceDurationSeconds, CancellationToken token)
		{
			OneTraceFile[] allTrace = null;
			GetAOTTraceRsp aotRsp = null;
			// The pipe is closed before any file is written, so the service is not held while
			// traces are copied.
			using (var pipeClient = new PipeClient<TelemetryServiceMessageTypes>(ServerPipeName))
			{
				//open pipe
				pipeClient.Connect(5000);

				// if connected to pipe, get trace info from service.
				var req = new GetAOTTraceReq(traceDurationSeconds);
				WireMsg<TelemetryServiceMessageTypes> rsp = pipeClient.SendRequest<GetAOTTraceReq>(TelemetryServiceMessageTypes.MsgTypeGetAOTTraceReq, req);
				// Any other reply type leaves both results null, and nothing is written.
				if (rsp.MsgType == TelemetryServiceMessageTypes.MsgTypeGetAOTTraceRsp)
				{
					Trace.WriteLine("Trace collector: captured trace size is: " + Convert.ToString(rsp.Payload.Length));
					aotRsp = MessageReceivedEventArgs<TelemetryServiceMessageTypes>.Deserialize<GetAOTTraceRsp>(rsp.Payload);
					allTrace = aotRsp.Files;
				}
			}
			
			//If in ScoutCLI it means third party provided the CommonAppDataFolder, which must have been network share. Write the listener files and exit.
			if (context.ContainsKey("TargetFile") && aotRsp != null)
			{
				CreateAotListenerJsonFile(context, allTrace, aotRsp.Metadata);
				if (allTrace != null)
				{
					WriteTraceFiles(packageWriter, allTrace, token, context);
				}
			}
			else
			{
				// This branch passes the file list even when it is null.
				WriteTraceFiles(packageWriter, allTrace, token, context);
			}
		}

        /// <summary>
        /// This method will invoke the collect api in another thread, If the result is not obtained within
        /// CollectionTimeOutMilliSec it cancels the task. So it ensures the collect thread is not infinetly blocked which leads to the aggregation bundle waiting for it to sync
        /// collection.
        /// </summary>
        /// <param name="packageWriter"></param>
        /// <param name="context"></param>
        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            context.Journal.AddMessage(CollectorId, "Begin trace collection.");
            var cancelTokenSrc = new CancellationTokenSource();
            var ct = cancelTokenSrc.Token;

            try
            {
                //Get the trace duration form the context
                int traceDurationSeconds = CollectorParameterParser.GetTraceDuration(context);
                // The same token is given to the task and to the writer so a timeout can stop a
                // package write in progress.
                var aotTask = Task.Factory.StartNew(() => collectAOTAndWriteTraceFiles(context, packageWriter, traceDurationSeconds, ct), cancelTokenSrc.Token);

                // Wait for a while
                // If the collection completes in the specified time, we proceed
                // Otherwise we cancel the task and continue execution
                if (!aotTask.Wait(CollectionTimeOutMilliSec))
                {
                    cancelTokenSrc.Cancel();
                    //Once the Cancel request is handled, the AOT collection completes, Collect() returns.
                    aotTask.Wait();
                }
                	context.Journal.AddMessage(CollectorId, "Completed writing Traces.");
            }
            catch (AggregateException ae)
            {
                // Every inner exception is marked handled, so no collection error leaves Collect;
                // each is only journaled.
                ae.Handle(x =>
                {
                    if (x is System.ServiceModel.FaultException<FaultDetail>)
                        context.Journal.AddMessage(CollectorId, ((System.ServiceModel.FaultException<FaultDetail>)x).Reason.ToString());
                    else
                        context.Journal.AddMessage(CollectorId, x.Message);
                    return true;
                });
            }
            catch (Exception ex)
            {
                context.Journal.AddMessage(CollectorId, ex.ToString());
            }
        }

        /// <summary>
        /// Add file contents into the package.
        /// Exception:
        /// IO errors can cause sparse files to be made. There are errors becuase opening the file during the normal workflow is not permitted. To fix this problem
        /// follow the workflow in CopyInUseTraceFile().
        /// </summary>
        /// <param name="packageWriter">bundle package to write file into</param>
        /// <param name="traceFiles">a list of files and associated metadata to write</param>
        /// <param name="token">cancellation token</param>
        /// <param name="context"> Telemetry context. It allows journal to be updated.</param>
        private void WriteTraceFiles(IPackageWriter packageWriter, OneTraceFile[] traceFiles, CancellationToken token, PackageContext context)
        {
            // Each file is handled on its own so one failure never ends the loop.
            foreach (var trace in traceFiles)
            {
                try
                {
                    var fileName = new FileInfo(trace.FullName).Name;
                    // Open file if it exists
                    using (FileStream fs = new FileStream(trace.FullName, FileMode.Open, FileAccess.Read))
                        packageWriter.WritePackage(@"AOTTraces/" + fileName, fs, token);
                }
                catch (FileNotFoundException ex)
                {
                    context.Journal.AddMessage(CollectorId, ex.ToString());

                    // skip missing files
                    Trace.TraceError("AOT trace file {0} not found: {1}", trace.FullName, ex.Message);
                }
                catch (IOException ex)
                {
                    Trace.TraceInformation("WriteTraceFiles: {0} Will copy it to temp folder and retry.", ex.Message);
                    CopyInUseTraceFile(packageWriter, trace.FullName, token, context);
                }
                catch (Exception ex)
                {
                    context.Journal.AddMessage(CollectorId, ex.ToString());

                    // always carry on with the rest of the files
                    Trace.TraceError("Error while saving AOT trace file {0} to bundle: {1}", trace.FullName, ex.Message);
                }
            }
        }

        /// <summary>
        /// When a file is opened by trace collector to collect AOT traces, the file handle is not released. Thus any other process tries to open new or repeat of already
        /// opened process will result in an IO error with file locked by another process. This exception can result in packageWriter.WritePackage to write Sparse files.
        /// To avoid sparse file creation, this function will copy the in use trace file to temp folder and then write to the package. Once done, it will delete this file
        /// and continue with the rest.
        /// </summary>
        /// <param name="traceFile"> The trace file full path to copy and write to package</param>
        /// <param name="context"> Telemetry context. It allows journal to be updated.</param>
        private void CopyInUseTraceFile(IPackageWriter packageWriter, string traceFile, CancellationToken token, PackageContext context)
        {
            try
            {
                // The temp copy sits under the common application data folder, shared by all
                // users.
                var inUseTraceFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ObrotroAOT", "Temp");

                if (!Directory.Exists(inUseTraceFolder))
                    Directory.CreateDirectory(inUseTraceFolder);

                var targetPath = Path.Combine(inUseTraceFolder, Path.GetFileName(traceFile));
                // Copy fails if a file of the same name is already in the temp folder; that error
                // is journaled and the file skipped.
                File.Copy(traceFile, targetPath);  // copy to temp folder
                Trace.TraceInformation("File {0} copied to {1}", traceFile, inUseTraceFolder);

                using (FileStream traceFileStream = new FileStream(targetPath, FileMode.Open, FileAccess.Read))
                    packageWriter.WritePackage(@"AOTTraces/" + Path.GetFileName(traceFile), traceFileStream, token);

                // Reached only after a successful write; on failure the temp copy stays.
                File.Delete(targetPath); // free up space, delete temp file.
            }
            catch (Exception ex)
            {
                context.Journal.AddMessage(CollectorId, ex.ToString());

                // always carry on with the rest of the files
                Trace.TraceError("Error while copying and adding AOT trace file {0} to bundle: {1}", traceFile, ex.Message);
            }
        }

        /// <summary>
        /// This call will collect all the fetched metadata file and create a json.
        /// </summary>
        private void CreateAotListenerJsonFile(PackageContext context, OneTraceFile[] traceFiles, List<Tracing.TraceItem> metadata)
		{
			//For scout use case we are only supporting network share.  The root directory is provided via scoutcli.exe.
			string commonAppFolderPath = new FileInfo(context["TargetFile"]).Directory.FullName;

			var serializer = new JavaScriptSerializer();

			using (StreamWriter sw = File.CreateText(Path.Combine(commonAppFolderPath, "AOTListener.json")))
			{
				//extract info from traceFiles and Metadata.
				int traceIntervalInMilliSec = 0;
				bool useShareDirectory = false;

				var listenerParameters = ListenerParameterParser.GetTraceParams();
				string persistDirectory = ((listenerParameters != null) && (!string.IsNullOrWhiteSpace(listenerParameters.persistDirectory)))
						? listenerParameters.persistDirectory
						: "";

				// Stores the trace duration from the context under the TraceInterval name.
				traceIntervalInMilliSec = CollectorParameterParser.GetTraceDuration(context);

				//if the traceFiles are null, it means that in the prceeding trace collection session no trace files were returned.
				//Thus we set it to true.
				if (traceFiles == null)
				{
					useShareDirectory = true;
				}

				var aotListenerInfo = new Dictionary<string, object>
				{
					{ "PersistDirectory", persistDirectory },
					{ "TraceInterval", traceIntervalInMilliSec },
					{ "IsNetworkShareDirectory", useShareDirectory },
					{ "MachineName", Dns.GetHostName() }
				};
				var jsonSerializer = new JsonSerializer();
				jsonSerializer.Serialize(sw, aotListenerInfo);
			}
        }
	}
}
