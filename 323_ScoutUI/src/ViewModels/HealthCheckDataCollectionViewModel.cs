/*
 * Runs the health check script on each selected machine and keeps the grid rows, page status and
 * telemetry in step with the results. Each row is marked as checking on the UI thread, then posted
 * to an ActionBlock that checks up to five rows at once. setStatusText stores the script's final
 * progress record on the shared machine list, and a UI task reads it back through GetRowStatus to
 * set the row's text, colour, icon and action. Results, retries and cancels change shared
 * counters, and CheckContinueButton turns those counters into the page status and the Continue
 * state.
 */
using ScoutUI.Pages;
using ScoutUtil.Models;
using ScoutUtil.Properties;
using ScoutUtil.Utils;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using ScoutUtil.Utils.Schedule;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using ScoutUtil.Utils.UsageCollection;
using System.Linq;
using ScoutUtil.Utils.TelemetryService;

namespace ScoutUI.ViewModels
{
    internal class HealthCheckDataCollectionViewModel : BaseViewModel, IProgress<int>
    {
        /// <summary>
        /// Rows bound to the grid, one per selected machine in selection order; the status text
        /// uses data.Count as the total.
        /// </summary>
        public ObservableCollection<RowData> data { get; set; }

        /// <summary>
        /// Rows whose check finished with a good result, keyed by machine name; GetOrAdd keeps the
        /// first row stored for a name, so a retried machine is not added twice.
        /// </summary>
        private readonly ConcurrentDictionary<string, RowData> collectedMachines = new ConcurrentDictionary<string, RowData>();

        public string SearchText { get; set; }


        public string StatusHeaderText { get; set; }

        public DelegateCommand OnStopButtonClick { get; private set; }
        public DelegateCommand OnBackButtonClick { get; private set; }
        public DelegateCommand OnContinueButtonClick { get; private set; }

        /// <summary>
        /// Set by the page owner and invoked directly by OnContinue and OnBack, so they must be
        /// assigned before those buttons are used.
        /// </summary>
        public Action DoContinue;
        public Action DoBack;

        private bool _isContinueEnabled;
        /// <summary>
        /// Bound to the Continue button; CheckContinueButton sets it true only when processingCount
        /// is zero, and cancelCollections sets it true outright.
        /// </summary>
        public bool isContinueEnabled
        {
            get
            {
                return _isContinueEnabled;
            }
            set
            {
                _isContinueEnabled = value;
                OnPropertyChanged("isContinueEnabled");
            }
        }

        private ActionPageStatus _currentStatus;
        public ActionPageStatus CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                _currentStatus = value;
                OnPropertyChanged("CurrentStatus");
            }
        }

        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        private string _statusImageSrc;
        public string StatusImageSrc
        {
            get { return _statusImageSrc; }
            set
            {
                _statusImageSrc = value;
                OnPropertyChanged("StatusImageSrc");
            }
        }
        private string _pageTitleText;
        public string PageTitleText
        {
            get { return _pageTitleText; }
            set
            {
                _pageTitleText = value;
                OnPropertyChanged("PageTitleText");
            }
        }
        private string _pageTitleColor;
        public string PageTitleColor
        {
            get { return _pageTitleColor; }
            set
            {
                _pageTitleColor = value;
                OnPropertyChanged("PageTitleColor");
            }
        }
        private string _statusErrorText;
        public string StatusErrorText
        {
            get { return _statusErrorText; }
            set
            {
                _statusErrorText = value;
                OnPropertyChanged("StatusErrorText");
            }
        }

        /// <summary>
        /// Captured in the constructor, so the view model has to be built on the UI thread; the row
        /// updates before and after each check are scheduled on it.
        /// </summary>
        private readonly TaskScheduler uiTaskScheduler;
        /// <summary>
        /// Maximum rows the ActionBlock runs in parallel; a sixth queued row waits until one of the
        /// first five leaves CollectOrSchedule.
        /// </summary>
        private const int MAXCONCURRENTCOLLECTION = 5;
        private readonly ActionBlock<RowData> doCollectAction;

        /// <summary>
        /// Taken around counter changes in CollectMachine, OnRowActionClick and cancelRow.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// processingCount counts rows from entering CollectMachine until their result is shown;
        /// doneCount and failedCount count finished rows by outcome, with cancelled rows in
        /// failedCount.
        /// </summary>
        private int processingCount;
        private int failedCount;
        private int doneCount;
        /// <summary>
        /// Reset before each script run and set by healthCheckProcessHandler on a 100% progress
        /// record, so ExecuteHealthCheckScript can wait for the final status after the script
        /// returns.
        /// </summary>
        private readonly ManualResetEvent healthcheckCompletedEvent = new ManualResetEvent(false);

        public HealthCheckDataCollectionViewModel()
        {
            this.data = new ObservableCollection<RowData>();
            // create a collection of RowData objects
            foreach (RowHealthCheckReviewData sm in HealthCheckContext.SelectedHealthCheckMachines)
            {
                sm.DetectDeploymentType();
                // startRunningTime is a 14-digit local timestamp from year down to second; the
                // same value is passed to the script as timestamp and used to find its issues
                // file, which links a run to its output.
                var row = new RowData()
                {
                    name = sm.name,
                    type = sm.type,
                    isLocalMachine = sm.isLocalMachine,
                    telemetryInstallLocation = sm.telemetryInstallLocation,
                    localAppDataPath = sm.localAppDataPath,
                    schedule = sm.schedule,
                    selectedChecks = sm.SelectedChecks,
                    startRunningTime = DateTime.Now.ToString("yyyyMMddHHmmss")
                };
                data.Add(row);
            }

            this.isContinueEnabled = false;

            // refresh UI for the current sync context
            this.uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();


            // create Task Dataflow pipelines to manage collections
            this.doCollectAction = new ActionBlock<RowData>(
                row => CollectOrSchedule(row),
                // options to enqueue requests
                new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = MAXCONCURRENTCOLLECTION });
            // Runs only after the UI scheduler and the ActionBlock exist, since
            // CollectMachineAndHandleUI uses both; every row is queued here and the block holds
            // back all but five.
            foreach (RowData row in data)
            {
                CollectMachineAndHandleUI(row);
            }

            OnStopButtonClick = new DelegateCommand();
            OnStopButtonClick.ExecuteAction = OnStop;

            OnBackButtonClick = new DelegateCommand();
            OnBackButtonClick.ExecuteAction = OnBack;

            OnContinueButtonClick = new DelegateCommand();
            OnContinueButtonClick.ExecuteAction = OnContinue;

            CurrentStatus = ActionPageStatus.TelemetryCollecting;
            // Title text and colour go straight to the backing fields, so no change notification
            // is raised for them here.
            _pageTitleText = Resources.TitleHealthCheckPage;
            _pageTitleColor = "Black";

            StatusHeaderText = Resources.ColumnStatus;
            // All counters are normally still zero here, so the last branch shows progress of 0
            // out of the row count.
            CheckContinueButton();
        }

        /// <summary>
        /// Empty body: values sent through IProgress&lt;int&gt; change nothing; the page status
        /// comes from CheckContinueButton.
        /// </summary>
        public void Report(int value)
        {
        }

        /// <summary>
        /// A Cancel action cancels the row. Any other action re-runs the check, first taking the
        /// row out of doneCount if it was done or out of failedCount otherwise, so the rerun is not
        /// counted twice. Example: with 2 done and 1 failed, retrying the failed row leaves 2 done
        /// and 0 failed until the new result arrives.
        /// </summary>
        public void OnRowActionClick(RowData currentRow)
        {
            var row = currentRow;
            if (row.action == Resources.RowActionCancel)
            {
                cancelRow(row);
                return;
            }

            lock (_lock)
            {
                if (row.status == CollectionStatus.done)
                {
                    doneCount--;
                }
                else
                {
                    failedCount--;
                }
            }

            CurrentStatus = ActionPageStatus.TelemetryCollecting;
            CollectMachineAndHandleUI(row);
        }

        /// <summary>
        /// Derives the page status from the counters. While any row is processing, it shows done
        /// out of total, plus the failure count if there is one. Once none are processing, it
        /// records the end time and sends duration and success/fail telemetry if any row failed or
        /// finished; otherwise it shows progress again. Continue is enabled exactly when
        /// processingCount is zero.
        /// </summary>
        private void CheckContinueButton()
        {
            // show appropriate status
            if (processingCount > 0)
            {
                CurrentStatus = ActionPageStatus.TelemetryCollecting;
                // Example: 3 machines with 1 done, 0 failed and 2 processing give
                // StatusCheckProgress formatted with 1 and 3, followed by
                // StatusCollectionProgress2.
                this.StatusText = string.Format(Resources.StatusCheckProgress, doneCount, data.Count);
                if (failedCount > 0)
                {
                    this.StatusErrorText = String.Format(Resources.StatusCheckProgressError, failedCount);
                }
                else
                {
                    this.StatusErrorText = string.Empty;
                    this.StatusText += Resources.StatusCollectionProgress2;
                }
                this.StatusImageSrc = "Images/Control/info.png";
            }
            else
            {
                CurrentStatus = ActionPageStatus.TelemetryCollectDone;
                if (failedCount > 0)
                {
                    // With failures, the page text and image are cleared; the telemetry sends
                    // failedCount as fail and doneCount minus failedCount as success.
                    this.StatusText = string.Empty;
                    this.StatusImageSrc = string.Empty;
                    HealthCheckContext.HealthCheckEndTime = DateTime.UtcNow;
                    TimeSpan totalRunTime = HealthCheckContext.HealthCheckEndTime - HealthCheckContext.HealthCheckStartTime;
                    // report app level properties
                    UsageCollectionContext.OnHealthCheckExecutionTime("CheckExecution", totalRunTime.TotalSeconds);
                    TrackCheckEndData("check.duration", PropertyType.METRIC, totalRunTime.TotalSeconds);
                    TrackCheckEndData("check.machines.fail", PropertyType.METRIC, failedCount);
                    TrackCheckEndData("check.machines.success", PropertyType.METRIC, doneCount - failedCount);
                }
                else if (doneCount > 0)
                {
                    // Duration runs from HealthCheckStartTime, which this class does not set, to
                    // now in UTC, and is reported in seconds.
                    HealthCheckContext.HealthCheckEndTime = DateTime.UtcNow;
                    TimeSpan totalRunTime = HealthCheckContext.HealthCheckEndTime - HealthCheckContext.HealthCheckStartTime;
                    StatusText = Resources.StatusCheckComplete;
                    StatusImageSrc = "../Images/Icon/Success.png";
                    // report app level properties
                    UsageCollectionContext.OnHealthCheckExecutionTime("CheckExecution", totalRunTime.TotalSeconds);
                    TrackCheckEndData("check.duration", PropertyType.METRIC, totalRunTime.TotalSeconds);
                    TrackCheckEndData("check.machines.fail", PropertyType.METRIC, 0);
                    TrackCheckEndData("check.machines.success", PropertyType.METRIC, doneCount);
                }
                else
                {
                    // Nothing is processing and nothing has finished, which is the state before
                    // any row has entered CollectMachine, so progress is shown.
                    CurrentStatus = ActionPageStatus.TelemetryCollecting;
                    this.StatusText = string.Format(Resources.StatusCheckProgress, doneCount, data.Count);
                    this.StatusErrorText = string.Empty;
                    this.StatusText += Resources.StatusCollectionProgress2;
                    this.StatusImageSrc = "Images/Control/info.png";
                }
            }

            this.isContinueEnabled = processingCount == 0;
        }

        /// <summary>
        /// Each call makes its own single-thread scheduler, so the row's two steps run in order.
        /// First the UI task resets the row: new cancel token, in-progress status, cleared action
        /// and icon, grey text. Then the continuation posts the row to the ActionBlock. The token
        /// exists before posting, so CollectOrSchedule and cancelRow can read it.
        /// </summary>
        private void CollectMachineAndHandleUI(RowData row)
        {
            // create scheduler to run this row's tasks one at a time.
            var oneTaskPerCollectionStreamTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
            var taskFactory = new TaskFactory(oneTaskPerCollectionStreamTaskScheduler);
            taskFactory.StartNew( // start a new task
                           () => // Update UI elements
                           {
                               // The schedule flow shows Applying and the other flow shows
                               // Checking; both reset the same fields.
                               if (GlobalContext.SelectedFlowType == FlowType.Schedule)
                               {
                                   row.cancelToken = new CancellationTokenSource();
                                   row.action = string.Empty;
                                   row.status = CollectionStatus.inProgress;
                                   row.statusText = Resources.Applying;
                               }
                               else
                               {
                                   row.cancelToken = new CancellationTokenSource();

                                   row.status = CollectionStatus.inProgress;
                                   row.statusText = Resources.RowStatusChecking;
                                   row.action = string.Empty;
                               }
                               row.IsCollecting = true;
                               row.ForegroundColor = WindowTextColor.grayText;
                               row.StatusImageSource = "";
                               // table shows checking status of the machine
                           },
                           CancellationToken.None,
                           TaskCreationOptions.DenyChildAttach,
                           this.uiTaskScheduler) // run in UI synccontext
            .ContinueWith(
                           previousTask =>
                           {
                               // Runs on the row's own scheduler, not the UI; ContinueWith without
                               // options runs it even if the UI task faulted. SendAsync is not
                               // awaited, so this task ends once the row is offered to the block.
                               doCollectAction.SendAsync(row); // start scan
                               Logging.Info(string.Format("{0} check or schedule queued.", row.name));
                           },
                           oneTaskPerCollectionStreamTaskScheduler);
        }
        /// <summary>
        /// Reports usage for each selected check, with flag 1 after a good result and 0 after a
        /// failure, then parses alerts from the script's issues file for a Windows VDA. Example:
        /// selectedChecks "A, B" reports "A" and "B"; the file looked for is
        /// HealthCheckDataPath\name\startRunningTime-issues.json. Any exception is logged and not
        /// rethrown.
        /// </summary>
        private void UsageCollectionVDAHealthCheck(RowData rowData, int flag = 1)
        {
            try
            {
                string selected_checks = rowData.selectedChecks;

                foreach (string check in selected_checks.Split(',').ToList())
                {
                    UsageCollectionContext.OnHealthCheckStatus(check.Trim(), flag);
                }
                string issuesPath = Path.Combine(HealthCheckConstants.HealthCheckDataPath, rowData.name, rowData.startRunningTime + "-issues.json");
                if(File.Exists(issuesPath) && rowData.type == "Windows VDA")
                {
                    UsageCollectionContext.parseJsonAlerts(File.ReadAllText(issuesPath));
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Get VDA Health Check alerts fails with exception : " + ex.Message);
            }
        }
        /// <summary>
        /// Dataflow body, run off the UI thread for up to five rows at once. A row cancelled while
        /// queued is skipped without touching the counters. An OperationCanceledException ends the
        /// row with no UI update; any other exception counts as a failure.
        /// </summary>
        private void CollectOrSchedule(RowData row)
        {
            Logging.Info(string.Format("{0} check or schedule request get.", row.name));
            if (row.cancelToken.IsCancellationRequested)
            {
                return;
            }
            bool success = false;
            try
            {
                success = CollectMachine(row);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception)
            {
                success = false;
            }

            // StartNew is given uiTaskScheduler explicitly, so the result below runs on the UI
            // thread whatever scheduler this factory holds.
            var taskCurrentMachineStat = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));
            taskCurrentMachineStat.StartNew(
                           () => // Update UI elements
                           {
                               // cancelRow has already counted a cancelled row as failed, so its
                               // late result is ignored.
                               if (row.status == CollectionStatus.cancelled)
                               {
                                   return;
                               }
                               string fix = string.Empty;
                               string action = string.Empty;

                               // Reads the status and fix stored by setStatusText: "-1" means
                               // failure, "0" no issues, and anything else means issues were
                               // found; GetStatusText picks the matching action.
                               string newReturn = GetRowStatus(row.name, out fix);
                               Logging.Info(string.Format("check result status {0} and execution flag: {1}, current action:{2}", newReturn, success, fix));
                               row.statusText = GetStatusText(newReturn, out action);
                               // A row counts as done only if the script call returned true and
                               // the stored status is not "-1". For example, a true return with a
                               // final progress status of "-1" counts as failed.
                               if (success && !"-1".Equals(newReturn))
                               {
                                   doneCount++;

                                   collectedMachines.GetOrAdd(row.name, row);
                                   row.IsCollecting = false;
                                   row.status = CollectionStatus.done;
                                   UsageCollectionVDAHealthCheck(row, 1);
                               }
                               else
                               {
                                   failedCount++;

                                   row.IsCollecting = false;
                                   UsageCollectionVDAHealthCheck(row, 0);
                               }

                               // Every row that finishes leaves processingCount here; the cancel
                               // token is cleared because the run is over, and the page status is
                               // recomputed.
                               processingCount--;
                               row.action = action;
                               row.cancelToken = null;
                               row.ForegroundColor = GetStatusColor(newReturn);
                               row.StatusImageSource = GetStatusImageSource(newReturn);
                               CheckContinueButton();
                           },
                           CancellationToken.None,
                           TaskCreationOptions.DenyChildAttach,
                           this.uiTaskScheduler);
        }

        /// <summary>
        /// Counts the row as processing and refreshes the page before the script runs, then returns
        /// the script's result; it runs on a dataflow thread.
        /// </summary>
        private bool CollectMachine(RowData row)
        {
            lock (_lock)
            {
                processingCount++;
            }

            CheckContinueButton();

            return ExecuteHealthCheckScript(row);
        }

        /// <summary>
        /// Used by both Stop and Back: cancels each in-progress row, relabels any row whose action
        /// is still Cancel, and enables Continue whether or not rows remain.
        /// </summary>
        private void cancelCollections()
        {
            foreach (RowData row in data)
            {
                cancelRow(row);
                if (row.action == Resources.RowActionCancel)
                {
                    row.statusText = Resources.RowStatusUser;
                }
            }

            isContinueEnabled = true;
        }


        /// <summary>
        /// Only a row still in progress with an uncancelled token is changed. It moves from
        /// processingCount to failedCount and is marked cancelled, so setStatusText and the result
        /// task ignore it. Its token is cancelled, so a run still queued is skipped. Other rows
        /// only get the page status refreshed, and exceptions are logged instead of thrown.
        /// </summary>
        private void cancelRow(RowData row)
        {
            try
            {
                if (row.status == CollectionStatus.inProgress && !row.cancelToken.IsCancellationRequested)
                {
                    lock (_lock)
                    {
                        processingCount--;
                        failedCount++;
                    }
                    row.IsCollecting = false;
                    row.status = CollectionStatus.cancelled;
                    row.cancelToken.Cancel();
                    row.statusText = Resources.RowStatusUser;
                    row.ForegroundColor = WindowTextColor.redFailure;
                    row.StatusImageSource = "../Images/ico-error-16.png";
                    Logging.Info(string.Format("{0} check cancelled.", row.name));
                }

                CheckContinueButton();
            }
            catch (Exception ex)
            {
                Logging.Error(string.Format("Exception {0} raised while cancelling check for {1}", ex.Message, row.name), ex);
            }
        }

        private void OnContinue(Object sender)
        {
            DoContinue();
        }

        private void OnBack(Object sender)
        {
            // If any row is done, asks for confirmation with No as the default, and No keeps the
            // page; on Yes, or with nothing done, every row is cancelled before DoBack.
            if (doneCount > 0)
            {
                if (MessageBox.Show(Resources.WarningCollectionBack,
                                   Resources.CaptionWarning,
                                   MessageBoxButton.YesNo,
                                   MessageBoxImage.Exclamation,
                                   MessageBoxResult.No) == MessageBoxResult.No)
                {
                    return;
                }
            }
            cancelCollections();
            DoBack();
        }
        private void OnStop(Object sender)
        {
            UsageCollectionContext.OnElementClick("StopHealthCheck");
            cancelCollections();
        }

        /// <summary>
        /// Sends one start event per selected check, trimmed, with spaces replaced by hyphens; e.g.
        /// "Disk Space" becomes "Disk-Space". The same data point object is reused with a new name
        /// each time.
        /// </summary>
        private void TrackCheckNameStartData(string selectedChecks)
        {
            var telemetryDataPoint = EventMessage.CHECK_START_METRIC_EVENT;
            foreach (string check in selectedChecks.Split(',').ToList())
            {
                telemetryDataPoint.PropertyName = check.Trim().Replace(' ', '-'); ;
                AzureTelemetryClient.GetInstance().TrackEvent(telemetryDataPoint);
            }
        }

        /// <summary>
        /// METRIC selects the end metric event and any other type the end property event; name and
        /// value are set on that shared object before it is sent.
        /// </summary>
        private static void TrackCheckEndData(string propertyName, PropertyType type, object propertyValue)
        {
            AzureTelemetryDataPoint telemetryDataPoint = null;
            if (PropertyType.METRIC.Equals(type))
            {
                telemetryDataPoint = EventMessage.CHECK_END_METRIC_EVENT;
            }
            else
            {
                telemetryDataPoint = EventMessage.CHECK_END_PROPERTY_EVENT;
            }
            telemetryDataPoint.PropertyName = propertyName;
            telemetryDataPoint.PropertyValue = propertyValue;
            AzureTelemetryClient.GetInstance().TrackEvent(telemetryDataPoint);
        }

        /// <summary>
        /// Runs the newest script package against one machine and blocks until it ends. Returns
        /// false if no version is found, or on an exception after storing "-1" for the machine.
        /// Otherwise it returns true, even if the final progress record never arrives; the real
        /// outcome is what healthCheckProcessHandler stores through setStatusText.
        /// </summary>
        private bool ExecuteHealthCheckScript(RowData row)
        {
            bool ret = true;
            try
            {
                string version = HealthCheckUtil.GetNewestHealthCheckVersion();
                if (version == null)
                {
                    Logging.Error("Can't find available health check script package.");
                    ret = false;
                }
                else
                {
                    // Reset for each run, so a signal from an earlier run is not taken as this
                    // run's completion.
                    healthcheckCompletedEvent.Reset();
                    // Create PowerShell instance
                    using (PowerShell ps = PowerShell.Create())
                    {
                        // use event to get progress event (for check progress)
                        ps.Streams.Progress.DataAdded += healthCheckProcessHandler;

                        // append commands
                        PSCommand cmd = new PSCommand();
                        HealthCheckData checkData = null;
                        // checkData is looked up from the row's type and supplies the machineType
                        // parameter.
                        MachineType.GetApplicableChecks(row.type, out checkData);
                        var scriptPath = Path.Combine(HealthCheckConstants.HealthCheckScriptPath, version + "\\Obrotro.Diagnose.BlueprintBootstrap.ps1");
                        // The bootstrap script sits under the version folder; fqdn takes the
                        // machine name, and timestamp takes startRunningTime, which later names
                        // the issues file.
                        cmd.AddCommand(scriptPath).AddParameter("fqdn", row.name).AddParameter("machineType", checkData.CheckType).AddParameter("timestamp", row.startRunningTime).AddParameter("version", version);
                        // The script text is read so that the two switches below are added only
                        // when their names appear in it; a script without them is not passed
                        // parameters it does not declare.
                        var contents = File.ReadAllText(scriptPath);

                        if (AppConfig.getBoolValue(AppConfig.enableAutoFixKey, AppConfig.defaultEanbleAutoFix) && contents.IndexOf("enableAutoFix") >= 0)
                        {
                            cmd.AddParameter("enableAutoFix");
                        }

                        if (AppConfig.getBoolValue(AppConfig.showHealthCheckOnlyToggleKey, AppConfig.defaultShowHealthCheckOnlyToggleValue) && contents.IndexOf("isCloudHealthCheck") >= 0)
                        {
                            cmd.AddParameter("isCloudHealthCheck");
                        }
                        
                        ps.Commands = cmd;
                        // Start telemetry is sent just before the synchronous Invoke; progress
                        // records raise healthCheckProcessHandler while it runs.
                        TrackCheckNameStartData(row.selectedChecks);
                        ps.Invoke();
                    }

                    // wait for the health check script to write all status
                    if (!healthcheckCompletedEvent.WaitOne(3000)) // sometimes script exit event come earlier than the powershell cmdlet progress event
                    {
                        // but the script actually exits, so we just wait 3 seconds to get all the status text
                        Logging.Error("Failed to receive 100% progress in 3 seconds after health check script exit.");
                    }
                }
            }
            catch (PSSecurityException)
            {
                Logging.Error("ExecuteHealthCheckScript failed: The Powershell execution policy was not met the minimum policy, please open powershell with administrator on DDC machine and execute 'Set-ExecutionPolicy -ExecutionPolicy RemoteSigned' in commandline.");
                // Stores "-1" so GetRowStatus reports failure and the row offers Retry.
                setStatusText(row.name, "-1", string.Empty);
                return false;
            }
            catch (Exception ex)
            {
                Logging.Error("ExecuteHealthCheckScript failed: " + ex.Message, ex);
                setStatusText(row.name, "-1", string.Empty);
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Progress stream handler, raised while the script runs. A status of "-1" sends the
        /// failure reason from CurrentOperation as telemetry. Only a 100% record is final: Activity
        /// is the machine name, StatusDescription the status and CurrentOperation the fix.
        /// setStatusText stores these before the wait event is set.
        /// </summary>
        private void healthCheckProcessHandler(object sender, DataAddedEventArgs e)
        {
            try
            {
                var progressRecord = ((PSDataCollection<ProgressRecord>)sender)[e.Index];

                // Telemetry(failed)
                if ("-1".Equals(progressRecord.StatusDescription))
                {
                    TrackCheckEndData("check.machines.fail.message", PropertyType.PROPERTY, progressRecord.CurrentOperation);
                }

                if (progressRecord.PercentComplete == 100)
                {
                    setStatusText(progressRecord.Activity, progressRecord.StatusDescription, progressRecord.CurrentOperation);
                    healthcheckCompletedEvent.Set();
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes status and fix onto the matching machine in SelectedHealthCheckMachines, which is
        /// where GetRowStatus reads them; nothing is written for a row already cancelled.
        /// </summary>
        private void setStatusText(string currentMachineName, string currentStatusText, string reason)
        {
            var machine = GetSingleRowData(currentMachineName);
            if (machine != null && machine.status == CollectionStatus.cancelled)
            {
                Logging.Info(string.Format("setStatusText(): {0} check cancelled, skipping ", currentMachineName));
                return;
            }
            var userData = HealthCheckContext.SelectedHealthCheckMachines.First(m => m.name.Equals(currentMachineName));
            if (userData != null)
            {
                Logging.Info(string.Format("setStatusText(): Set machine {0} status to {1}", currentMachineName, currentStatusText));
                userData.statusText = currentStatusText;
                userData.fix = reason;
            }
            else
            {
                Logging.Error(string.Format("setStatusText(): Cannot find machine {0}", currentMachineName));
            }
        }

        /// <summary>
        /// Linear search by exact name; returns the first match or null.
        /// </summary>
        private RowData GetSingleRowData(string machineName)
        {
            foreach (var row in data)
            {
                if (row.name == machineName)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// "-1" gives failed text with Retry, "0" gives no-issue text with no action, and anything
        /// else, including null, gives issues-found text with View details.
        /// </summary>
        private string GetStatusText(string currentStatusText, out string action)
        {
            switch (currentStatusText)
            {
                case "-1":
                    action = Resources.RowActionRetry;
                    return Resources.RowCheckStatusFailed;
                case "0":
                    action = string.Empty;
                    return Resources.RowCheckStatusSuccessWithoutIssue;
                default:
                    action = Resources.ViewCheckDetails;
                    return Resources.RowCheckStatusSuccessWithIssue;
            }
        }

        /// <summary>
        /// Same three-way split as GetStatusText, choosing the row icon.
        /// </summary>
        private static string GetStatusImageSource(string currentStatusText)
        {
            switch (currentStatusText)
            {
                case "-1":
                    return "../Images/ico-error-16.png";
                case "0":
                    return "../Images/ico-success-16.png";
                default:
                    return "../Images/ico-warning-16.png";
            }
        }

        /// <summary>
        /// Same three-way split as GetStatusText, choosing the row text colour.
        /// </summary>
        private static System.Windows.Media.Brush GetStatusColor(string currentStatusText)
        {
            switch (currentStatusText)
            {
                case "-1":
                    return WindowTextColor.redFailure;
                case "0":
                    return WindowTextColor.greenSuccess;
                default:
                    return WindowTextColor.orangeWarning;
            }
        }

        /// <summary>
        /// Returns the statusText and fix of the first machine with this name; ElementAt(rowNum)
        /// reaches the same item the loop is on. With no match it returns "0" and an empty fix,
        /// which the result task shows as no issues.
        /// </summary>
        private string GetRowStatus(string currentMachineName, out string fix)
        {
            int rowNum = 0;
            foreach (var sm in HealthCheckContext.SelectedHealthCheckMachines)
            {
                if (sm.name.Equals(currentMachineName))
                {
                    var currentStatusText = HealthCheckContext.SelectedHealthCheckMachines.ElementAt(rowNum).statusText;
                    fix = HealthCheckContext.SelectedHealthCheckMachines.ElementAt(rowNum).fix;
                    return currentStatusText;
                }
                rowNum++;
            }
            fix = string.Empty;
            return "0";
        }
    }
}
