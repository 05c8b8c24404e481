/*
 * Collects diagnostic files and either uploads them as a Call Home package or saves them to
 * OutputPath. It validates the incident time, the JSON in UploadHeader, AppendHeaders and Collect,
 * and the output path. It then merges file lists from three sources into the parallel arrays
 * InputPath and FileOutputPaths: the Collect "file" section, CDF trace directories and the
 * InputPath parameter. InputPath holds source files and FileOutputPaths holds their names inside
 * the package. The order of these steps matters, because each step rewrites both arrays and the
 * last one checks that the files exist and that their package names are unique. The collection
 * runs on a background task with progress shown on the pipeline thread. A token fetched here is
 * revoked afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Management;
using System.Web.Script.Serialization;
using Telemetry;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;

namespace TelemetryModule.Commands
{
    /// <summary>
    /// This command start a CCI upload see cmdlet documentation
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, "ObrotroCallHomeUpload", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class StartObrotroCallHomeUpload : CmdletBase
    {
        /// <summary>
        /// The default comes from the configuration when the cmdlet object is created. An explicit
        /// -Streaming:$false overrides it.
        /// </summary>
        private bool streaming = Configuration.Current.IsStreamingEnabled;
        private bool parallelCollection = true;
        private bool supportJSON = false;
        /// <summary>
        /// Property that sets Credential parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "Credential")]
        public PSCredential Credential { get; set; }

        /// <summary>
        /// Property that sets UploadGrantToken parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "UploadGrantToken")]
        public string UploadGrantToken { get; set; }

        /// <summary>
        /// Property that sets UploadToken parameter.
        /// </summary>
        [Parameter(
              Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "UploadToken")]
        public string UploadToken { get; set; }


        /// <summary>
        /// Property that stores output path parameter.
        /// </summary>
        [Parameter(Mandatory = true,
              Position = 1,
              ValueFromPipeline = true,
              ValueFromPipelineByPropertyName = true,
              ParameterSetName = "SaveToPackage")]
        public string OutputPath { get; set; }

        /// <summary>
        /// Property that sets InputPath parameter.
        /// </summary>
        [Parameter(
               Mandatory = false,
               Position = 2,
               ValueFromPipelineByPropertyName = true)
             ]
        public string[] InputPath { get; set; }

        /// <summary>
        /// Property that sets Description parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
             ]
        public string Description { get; set; }

        /// <summary>
        /// Property that sets Name parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
             ]
        public string Name { get; set; }


        /// <summary>
        /// Property that sets IncidentTime parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
             ]
        public string IncidentTime { get; set; }

        /// <summary>
        /// Property that sets SRNumber parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
             ]
        public string SRNumber { get; set; }

        /// <summary>
        /// Property that sets UploadHeader parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
             ]
        public string UploadHeader { get; set; }
        /// <summary>
        /// Property that sets AppendHeaders parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
             ]
        public string AppendHeaders { get; set; }

        /// <summary>
        /// Property that sets Collect parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
            ]
        public string Collect { get; set; }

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

        /// <summary>
        /// Property that sets CDFControlTraces parameter.
        /// </summary>
        [Parameter(
               Mandatory = false)
             ]
        public string[] CDFControlTraces { get; set; }

        /// <summary>
        /// Property that sets CDFFiles parameter.
        /// </summary>
        public string[] CDFFiles = new string[] {"TraceProviders.ctl", "SysInfo.csv" };

        /// <summary>
        /// Property that sets CDFTraceExtension parameter.
        /// </summary>
        public string CDFTraceExtension = "*.etl";

        /// <summary>
        /// Property that sets CDFSubDir parameter.
        /// </summary>
        public string CDFSubDir = "CDFControl_log_*_*";

        /// <summary>
        /// Property that sets strCDFDir parameter.
        /// </summary>
        public string strCDFDir = "CDFTraces";

        /// <summary>
        /// Property that sets UploadHost parameter.
        /// </summary>
        [Parameter(
               Mandatory = false)
             ]
        public string UploadHost { get; set; }

        /// <summary>
        /// Property that sets CollectorType parameter.
        /// </summary>
        [Parameter(
               Mandatory = false)
             ]
        public string CollectorType { get; set; }

        /// <summary>
        /// Property that sets SupportJSON parameter.
        /// </summary>
        [Parameter(
               ValueFromPipelineByPropertyName = true)
            ]
        public SwitchParameter SupportJSON
        {
            get { return supportJSON; }
            set { supportJSON = value; }
        }

        /// <summary>
        /// Property that stores FileOutputPaths paramater.
        /// </summary>
        public string[] FileOutputPaths;

        /// <summary>
        /// Property that stores cdf input and output paths.
        /// </summary>
        public class CdfInfo
        {
            /// <summary>
            /// Source paths of CDF files, paired by index with cdfOutput.
            /// </summary>
            public System.Collections.Generic.List<string> cdfInput
            {
                get;
                set;
            }
            public System.Collections.Generic.List<string> cdfOutput
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Does nothing unless -CDFControlTraces was given. Otherwise it prepends the trace files
        /// to InputPath and FileOutputPaths.
        /// </summary>
        private void setCdfPaths()
        {
            if (CDFControlTraces != null)
            {
                AddCdfPaths();
            }
        }

        private void updateInputPath()
        {
            if (InputPath != null)
            {
                // Path.Combine returns its second argument unchanged when that argument is rooted.
                // So relative entries resolve against the current PowerShell location, and
                // absolute ones, such as CDF trace paths added earlier, stay as they are.
                InputPath = InputPath.Select(p => Path.Combine(SessionState.Path.CurrentFileSystemLocation.Path, p)).ToArray();
                ValidateInputPath();
            }
        }

        protected override void ProcessRecord()
        {
            // The result is used later even if parsing failed; in that case an error has already
            // been written.
            DateTime incidentTime = ValidateIncidentTime();

            // Collect is validated before the CDF and InputPath steps, so a Collect "file" section
            // sees InputPath exactly as the user typed it.
            if (!ValidateHeaderParameter() || !ValidateCollectParameter())
            {
                return;
            }

            if (!ValidateOutputPath(OutputPath))
            {
                return;
            }

            setCdfPaths();

            updateInputPath();

            // The confirmation is only asked for an upload. When saving to OutputPath, the
            // short-circuit skips ShouldProcess entirely, so neither a prompt nor -WhatIf applies.
            if (OutputPath == null && !ShouldProcess("Upload the Call Home package to Obrotro", Telemetry.Resource.Strings.TriggerUploadDetails + Telemetry.Resource.Strings.TelemetryUploadPurposeAndConfirm, Telemetry.Resource.Strings.ManualUploadCaption))
            {
                base.ProcessRecord();
                return;
            }

            // This is assigned on every run, and is null when -UploadHost is omitted.
            Configuration.Current.CisApiHostParameter = UploadHost;

            bool needRevokeToken = false;
            // Saving a package needs no token, so one is fetched only for an upload without a
            // supplied UploadToken. Only a token fetched here is revoked in the finally block.
            if (UploadToken == null && OutputPath == null)
            {
                UploadToken = GetUploadToken(Credential, UploadGrantToken).Result;
                needRevokeToken = true;
            }

            // The progress activity is labelled "Upload" or "Collection" depending on whether a
            // package path was given.
            string operateType = OutputPath == null ? "Upload" : "Collection";
            ProgressRecord progress = new ProgressRecord(1, operateType, "0% Finished");
            ProgressUpdater progressUpdater = new ProgressUpdater(progress, this);
            TelemetryCoordinator coordinator = new TelemetryCoordinator();
            try
            {
                Task t = Task.Factory.StartNew(
                   () =>
                   {
                       coordinator.StartUpload(progressUpdater, UploadToken, InputPath, FileOutputPaths, Name,
                       Description, incidentTime, SRNumber, OutputPath, UploadHeader, AppendHeaders, Collect, Streaming,
                        ParallelCollection, CollectorType, SupportJSON);
                   }
                   );

                progressUpdater.ShowProgress();
                // Wait rethrows any failure of the task wrapped in an AggregateException, and
                // ExceptionHandle unwraps it.
                t.Wait();
            }
            catch (Exception ex)
            {
                ExceptionHandle(ex);
            }
            finally
            {
                if (needRevokeToken)
                {
                    TelemetryCoordinator.RevokeToken(UploadToken);
                }
            }
            base.ProcessRecord();
        }

        private void ExceptionHandle(Exception ex)
        {
            // Reports the innermost cause as a non-terminating error, so the finally block still
            // revokes the token.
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


        /// <summary>
        /// Check the IncidentTime in parameters and return the parsed value
        /// </summary>
        private DateTime ValidateIncidentTime()
        {
            // Returns the incident time in UTC, or the current time when none was given. For
            // example, 10:00 typed in a UTC+2 zone becomes 08:00 UTC. If parsing fails, an error
            // is written and the value TryParse left, DateTime.MinValue, is returned without
            // conversion.
            DateTime incidentTime;
            if (string.IsNullOrEmpty(IncidentTime))
            {
                incidentTime = DateTime.Now;
            }
            else
            {
                // The text is parsed with the current culture. A value without an offset is taken
                // as local time.
                if (!DateTime.TryParse(IncidentTime, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeLocal, out incidentTime))
                {
                    WriteError(new ErrorRecord(new ArgumentException("The IncidentTime is not in a valid format"), "BadIncidentTime", ErrorCategory.InvalidArgument, IncidentTime));
                    return incidentTime;
                }
            }
            incidentTime = TimeZoneInfo.ConvertTimeToUtc(incidentTime, TimeZoneInfo.Local);

            return incidentTime;
        }
        /// <summary>
        /// ValidataUploadHeader
        /// </summary>
        /// <param name="uploadHeaders"></param>
        /// <returns></returns>
        private bool ValidataUploadHeader(Dictionary<string, object> uploadHeaders)
        {
            // Rejects a Name, Description or SRNumber header only when the matching parameter is
            // also set. It always rejects Size. Keys are compared case-insensitively. For example,
            // '{"name":"x"}' together with -Name y fails, and '{"name":"x"}' alone passes.
            if (uploadHeaders != null)
            {
                foreach (string key in uploadHeaders.Keys)
                {
                    if ((!string.IsNullOrEmpty(this.Name) && key.Equals("Name", StringComparison.OrdinalIgnoreCase)) ||
                        (!string.IsNullOrEmpty(this.Description) && key.Equals("Description", StringComparison.OrdinalIgnoreCase)) ||
                        (!string.IsNullOrEmpty(this.SRNumber) && key.Equals("SRNumber", StringComparison.OrdinalIgnoreCase)) ||
                        key.Equals("Size", StringComparison.OrdinalIgnoreCase))
                    {
                        this.WriteError(new ErrorRecord(new ArgumentException("The UploadHeader is confict with other parameter(s)"), "BadUploadHeader", ErrorCategory.InvalidArgument, this.UploadHeader));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// ValidateHeaderParameter
        /// </summary>
        /// <returns></returns>
        private bool ValidateHeaderParameter()
        {
            // Returns false after writing an error if either JSON string cannot be read as an
            // object, or if UploadHeader has conflicting keys.
            if (!string.IsNullOrEmpty(UploadHeader))
            {
                Dictionary<string, object> uploadHeaders = null;
                try
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    uploadHeaders = jss.Deserialize<Dictionary<string, object>>(UploadHeader);
                }
                catch (Exception)
                {
                    this.WriteError(new ErrorRecord(new ArgumentException("The UploadHeader is not in a valid format"), "BadUploadHeader", ErrorCategory.InvalidArgument, this.UploadHeader));
                    return false;
                }
                if (!ValidataUploadHeader(uploadHeaders))
                {
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(AppendHeaders))
            {
                try
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    // AppendHeaders is only checked for readable JSON; the parsed dictionary is
                    // discarded.
                    Dictionary<string, object> appendHeaders = jss.Deserialize<Dictionary<string, object>>(AppendHeaders);
                }
                catch (Exception)
                {
                    this.WriteError(new ErrorRecord(new ArgumentException("The AppendHeaders is not in a valid format"), "BadAppendHeaders", ErrorCategory.InvalidArgument, this.AppendHeaders));
                    return false;
                }

            }
            return true;
        }

        
        /// <summary>
        /// Collects the sfb accounts named in Collect into accounts. The output list stays empty
        /// when sfb is missing or disabled. Setting both the single "account" and the "accounts"
        /// list is an error.
        /// </summary>
        private bool VerifyAccounts(CollectorParameters para,out List<string> accounts)
        {
            SfbParameter singlePara = para.sfb;
            accounts = new List<string>();
            if (singlePara != null && singlePara.enabled)
            {
                if (singlePara.account != null && singlePara.accounts != null)
                {
                    this.WriteError(new ErrorRecord(new ArgumentException("In sfb parameters, account and accounts can't coexist!"), "BadCollect", ErrorCategory.InvalidArgument, this.Collect));
                    return false;
                }

                if (singlePara.account != null)
                {
                    accounts.Add(singlePara.account);
                }
                if (singlePara.accounts != null)
                {
                    // This replaces the list built above with the deserialized list itself, rather
                    // than copying it.
                    accounts = singlePara.accounts;
                }
            }
            return true;
        }

        /// <summary>
        /// An empty Collect passes. Otherwise the JSON must deserialize into CollectorParameters.
        /// Every sfb account must match a local user profile, and an enabled "file" section must be
        /// consistent. Each failure writes an error and returns false.
        /// </summary>
        private bool ValidateCollectParameter()
        {
            if (string.IsNullOrEmpty(Collect))
            {
                return true;
            }
            JavaScriptSerializer jss = new JavaScriptSerializer();
            CollectorParameters para;
            try
            {
                para = jss.Deserialize<CollectorParameters>(Collect);
            }
            catch (Exception)
            {
                this.WriteError(new ErrorRecord(new ArgumentException("The Collect parameter is not in a valid format"), "BadCollect", ErrorCategory.InvalidArgument, this.Collect));
                return false;
            }

            //sfb
            List<string> accounts;
            if (!VerifyAccounts(para, out accounts))
            {
                return false;
            }
            

            //test if usernmae is legal
            ManagementObjectSearcher ProfileSearcher = new ManagementObjectSearcher("Select sid From win32_userprofile");
            List<string> sysAccounts = new List<string>();
            foreach (ManagementObject Profile in ProfileSearcher.Get().OfType<ManagementObject>())
            {
                System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(Profile["sid"].ToString());
                try
                {
                    string sidname = sid.Translate(typeof(System.Security.Principal.NTAccount)).Value;
                    sysAccounts.Add(sidname);
                }
                catch (System.Security.Principal.IdentityNotMappedException) { }
            } 
            List<string> invalidAccounts = new List<string>();
            foreach (string account in accounts)
            {
                string userName = account;
                // A leading dot stands for this machine. ".\bob" is compared as "<hostname>\bob",
                // case-insensitively.
                if (account.StartsWith("."))
                {
                    userName = System.Net.Dns.GetHostName() + account.Substring(1);
                }

                if (!sysAccounts.Any(x => x.Equals(userName, StringComparison.OrdinalIgnoreCase)))
                {
                    invalidAccounts.Add(account);
                }
            }
            // All unknown accounts are reported together in one message, using their names as
            // given.
            if (invalidAccounts.Count > 0)
            {
                string errorMessage = "Invalid account(s): " + string.Join(", ", invalidAccounts.ToArray());
                this.WriteError(new ErrorRecord(new ArgumentException(errorMessage), "BadCollect", ErrorCategory.InvalidArgument, this.Collect));
                return false;
            }

            //file
            FileParameter fileParam = para.file;
            if (fileParam != null && fileParam.enabled)
            {
                return ParseFileParam(fileParam);
            }
            return true;
        }

        /// <summary>
        /// A file section without an input list passes and leaves InputPath and FileOutputPaths
        /// unchanged.
        /// </summary>
        private bool ParseFileParam(FileParameter fileParam)
        {
            if (fileParam.input != null)
            {
                return ProcessFileParam(fileParam);
            }
            return true;
        }

        /// <summary>
        /// When the file section gives an output list, it must have one name per input. If
        /// -InputPath was not given, the section's lists become InputPath and FileOutputPaths
        /// directly. Otherwise the -InputPath entries are appended to the section's inputs, and
        /// their bare file names are appended to its outputs.
        /// </summary>
        private bool ProcessFileParam(FileParameter fileParam)
        {
            if (fileParam.output != null && fileParam.input.Count != fileParam.output.Count)
            {
                string invalidFileError = "Invalid File Parameter: Input and Output file parameters do not match.";
                WriteError(new ErrorRecord(new ArgumentException(invalidFileError), "BadCollect", ErrorCategory.InvalidArgument, Collect));
                return false;
            }
            if (InputPath == null)
            {
                InputPath = fileParam.input.ToArray();
                if (fileParam.output != null)
                {
                    FileOutputPaths = fileParam.output.ToArray();
                }
                return true;
            }

            // For example, input [a,b] with output [x,y] and -InputPath C:\d\c.txt gives input
            // [a,b,C:\d\c.txt] and output [x,y,c.txt]. Without an output list, FileOutputPaths
            // becomes null.
            fileParam.input.AddRange(InputPath);
            if (fileParam.output != null)
            {
                foreach (string item in InputPath)
                {
                    try
                    {
                        // GetFileName throws for a path with invalid characters; that is reported
                        // as a PSArgumentException naming the entry.
                        fileParam.output.Add(Path.GetFileName(item));
                    }
                    catch (Exception)
                    {
                        throw new PSArgumentException("Invalid Path: " + item);
                    }
                }
            }
            InputPath = fileParam.input.ToArray();
            FileOutputPaths = fileParam.output != null ? fileParam.output.ToArray() : null;
            return true;
        }

        // Check multiple CDF directory 
        private void CheckMultipleCDFDirectory()
        {
            // When exactly one directory is given and it holds subfolders matching
            // CDFControl_log_*_*, those subfolders replace it. For example, C:\t containing
            // CDFControl_log_1_2 and CDFControl_log_3_4 becomes two entries. With several
            // directories, or no matches, the list is kept as given.
            if (CDFControlTraces.Length == 1)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(CDFControlTraces[0]);
                DirectoryInfo[] CDFSubDirs = dirInfo.GetDirectories(CDFSubDir);
                if (CDFSubDirs.Length > 0)
                {
                    CDFControlTraces = CDFSubDirs.Select(dir => dir.FullName).ToArray();
                }
            }
        }
        private void ProcessTraceDir(string traceDir, ref List<string> cdfInput, ref List<string> cdfOutput)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(traceDir);
                string[] traceFiles = Directory.GetFiles(traceDir, CDFTraceExtension, SearchOption.TopDirectoryOnly);
                // get .etl file in every CDFControl_log directory. if doesn't exist, report error
                if (traceFiles.Length > 0)
                {
                    foreach (string file in traceFiles)
                    {
                        cdfInput.Add(file);
                        cdfOutput.Add(Path.Combine(strCDFDir, dirInfo.Name, Path.GetFileName(file)));
                    }
                }
                else
                {
                    // A directory without .etl files is an error, while the extra CDFFiles are
                    // optional.
                    throw new PSArgumentException("No .etl files found in directory: " + traceDir);
                }
                // get provider or sysinfo file in every CDFControl_log directory if exist, else do nothing.
                foreach (string file in CDFFiles)
                {
                    if (File.Exists(Path.Combine(traceDir, file)))
                    {
                        cdfInput.Add(Path.Combine(traceDir, file));
                        cdfOutput.Add(Path.Combine(strCDFDir, dirInfo.Name, file));
                    }
                }
            }
            catch (PSArgumentException)
            {
                // The "no .etl files" error passes through unchanged. Any other failure, such as a
                // missing directory, is reported as an invalid path.
                throw;
            }
            catch (Exception)
            {
                throw new PSArgumentException("Invalid Path: " + traceDir);
            }
        }
        /// <summary>
        /// Rebuilds InputPath and FileOutputPaths with the CDF files first, followed by the
        /// existing inputs.
        /// </summary>
        private void AddCdfPaths()
        {
            List<string> cdfInput = new List<string>();
            List<string> cdfOutput = new List<string>();

            // check multiple CDF directory
            CheckMultipleCDFDirectory();
            foreach (string traceDir in CDFControlTraces)
            {
                ProcessTraceDir(traceDir, ref cdfInput, ref cdfOutput);
            }

            if (InputPath != null)
            {
                for (int i = 0; i < InputPath.Length; i++)
                {
                    cdfInput.Add(InputPath[i]);
                    // The index into FileOutputPaths relies on its length matching InputPath,
                    // which ProcessFileParam checks whenever it sets both arrays. Without explicit
                    // outputs, the bare file name is used.
                    cdfOutput.Add(FileOutputPaths != null ? FileOutputPaths[i] : Path.GetFileName(InputPath[i]));
                }
            }
            InputPath = cdfInput.ToArray();
            FileOutputPaths = cdfOutput.ToArray();
        }

        /// <summary>
        /// These throw rather than writing errors, so a bad path ends the command before any
        /// collection.
        /// </summary>
        private void ValidateInputPath()
        {
            // Every path is checked for being a directory before any is checked for existence.
            foreach (string path in InputPath)
            {
                if (Directory.Exists(path))
                    throw new FileNotFoundException(path + " is a directory!");
            }
            foreach (string path in InputPath)
            {
                if (!File.Exists(path))
                    throw new FileNotFoundException(path + " not found!");
            }

            string[] output;
            if (FileOutputPaths == null)
            {
                output = InputPath.Select(item => Path.GetFileName(item)).Distinct().ToArray();
            }
            else
            {
                output = FileOutputPaths.Select(item => item).Distinct().ToArray();
            }
            // Package names must be unique. C:\a\log.txt and C:\b\log.txt both become log.txt,
            // giving one distinct name for two inputs, so this throws.
            if (output.Length != InputPath.Length)
                throw new PSArgumentException("Injected files has name conflicts!");
        }
    }
}
