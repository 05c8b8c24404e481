/*
 * Runs per-machine data collection, or applies an upload schedule, for the machines chosen
 * earlier, and shows each machine as a row with its own status and action button. The constructor
 * copies the selected machines into rows. It marks each row as working on the UI thread, then
 * posts it to a dataflow block that processes up to five rows at once. Each worker runs PowerShell
 * locally or through Invoke-Command, moves the resulting bundles into the shared collection folder
 * under the site name, and posts the result back to the UI scheduler. The counters
 * processingCount, doneCount and failedCount are shared by workers, cancel handlers and the UI
 * thread; they drive the page status and decide whether Continue is enabled. Continue writes
 * machines.json and starts database de-duplication of provisioning bundles, while Back and Stop
 * cancel the rows still running.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management.Automation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Web.Script.Serialization;
using System.Windows;
using ScoutUtil.Models;
using ScoutUtil.Utils;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.TelemetryService;

namespace ScoutUI.ViewModels
{
    using Common = ScoutUtil.Utils.Common;
    using Properties = ScoutUtil.Properties;
    using Schedule = ScoutUtil.Utils.Schedule;
    using TelemetryService = ScoutUtil.Utils.TelemetryService;
    using UsageCollection = ScoutUtil.Utils.UsageCollection;

    /// <summary>
    /// Page view model for the collection or scheduling step. It also implements
    /// IProgress&lt;int&gt;, whose Report ignores every value.
    /// </summary>
    internal class DataCollectionViewModel : BaseViewModel, IProgress<int>
    {
        /// <summary>
        /// Name of the system information CSV in a machine's CDF trace folder. When it is moved
        /// into the site folder it gets a machine-name prefix so copies from several machines don't
        /// collide. ManuallyAddCDFFiles restores this bare name inside each zip.
        /// </summary>
        private const string CDFSysInfoCSV = "SysInfo.csv";

        /// <summary>
        /// Scheduler bound to the UI thread's synchronization context. Every step that resets or
        /// finalizes a row's visible state and the counters is posted through it.
        /// </summary>
        private readonly TaskScheduler uiTaskScheduler;

        /// <summary>
        /// Limit on rows processed at once by doCollectAction. It is reused as the parallelism
        /// limit for CDF cleanup and de-duplication in OnContinue.
        /// </summary>
        private const int MAXCONCURRENTCOLLECTION = 5;

        /// <summary>
        /// Rows sent here run CollectOrSchedule on thread-pool threads, at most
        /// MAXCONCURRENTCOLLECTION at a time. Rows beyond that wait in the block's input buffer in
        /// arrival order.
        /// </summary>
        private readonly ActionBlock<RowData> doCollectAction;
        /// <summary>
        /// Rows that finished successfully, keyed by machine name. GetOrAdd keeps the first entry,
        /// so a repeated success adds nothing. OnContinue reads it to build machines.json and
        /// UploadContext.CollectedMachines.
        /// </summary>
        private readonly ConcurrentDictionary<string, RowData> collectedMachines = new ConcurrentDictionary<string, RowData>();

        /// <summary>
        /// Rows currently being collected or scheduled. The worker increments it at the start of
        /// CollectMachine or SetScheduleForMachine. It is decremented on the UI thread when the
        /// result is applied, or by cancelRow when the user stops a row.
        /// </summary>
        private int processingCount;

        /// <summary>
        /// Rows that failed, including user-cancelled ones, which cancelRow counts here.
        /// OnRowActionClick removes a row from this count before re-running it.
        /// </summary>
        private int failedCount;

        /// <summary>
        /// Rows that succeeded. Continue needs at least one, and OnBack asks for confirmation only
        /// when it is above zero.
        /// </summary>
        private int doneCount;
        /// <summary>
        /// Guards the counter changes made from worker threads and from cancelRow.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// One-shot flags. The policy export and the site information collection each run only for
        /// the first Controller row that reaches CollectMachine. They are never reset, so a retry
        /// of that row skips both.
        /// </summary>
        private bool _isPolicyCollectionStart;
        private bool _isSiteInfoCollectionStart;

        public ObservableCollection<RowData> data { get; set; }

        public string SearchText { get; set; }

        public string StatusHeaderText { get; set; }

        public DelegateCommand OnStopButtonClick { get; private set; }

        public DelegateCommand OnBackButtonClick { get; private set; }

        public DelegateCommand OnContinueButtonClick { get; private set; }

        /// <summary>
        /// Navigation callbacks set by the host. OnContinue calls DoContinue as its last step, and
        /// OnBack calls DoBack after cancelling, so both must be assigned before the buttons are
        /// used.
        /// </summary>
        public Action DoContinue;

        public Action DoBack;

        private bool _isContinueEnabled;

        private ActionPageStatus _currentStatus;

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

        /// <summary>
        /// Page state among the scheduling and collecting states and their done states. The
        /// constructor, OnRowActionClick, CheckContinueButton and setCompleteStatus assign it.
        /// </summary>
        public ActionPageStatus CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
            set
            {
                _currentStatus = value;
                OnPropertyChanged("CurrentStatus");
            }
        }

        private string _statusText ;
        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        private string _statusImageSrc;
        public string StatusImageSrc
        {
            get
            {
                return _statusImageSrc;
            }
            set
            {
                _statusImageSrc = value;
                OnPropertyChanged("StatusImageSrc");
            }
        }

        private string _pageTitleText;
        public string PageTitleText
        {
            get
            {
                return _pageTitleText;
            }
            set
            {
                _pageTitleText = value;
                OnPropertyChanged("PageTitleText");
            }
        }

        private string _pageTitleColor;
        public string PageTitleColor
        {
            get
            {
                return _pageTitleColor;
            }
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
        /// Site folder name used under the collection folder and in every machines.json path.
        /// EnvironmentDetector is re-queried on each access, and the literal "RalveVanSite" is used
        /// when it returns null or whitespace.
        /// </summary>
        public string RalveVanSiteName
        {
            get
            {
                var siteName = EnvironmentDetector.GetSiteName();
                if (!String.IsNullOrWhiteSpace(siteName))
                {
                    return siteName;
                }
                else
                {
                    return "RalveVanSite";
                }
            }
        }
        /// <summary>
        /// Must run on the UI thread, because TaskScheduler.FromCurrentSynchronizationContext
        /// throws InvalidOperationException when no synchronization context is current.
        /// </summary>
        public DataCollectionViewModel()
        {
            // Each selected machine is copied into a new RowData, so status changes on this page
            // are made on this page's own objects.
            data = new ObservableCollection<RowData>();
            foreach (var machine in UploadContext.SelectedMachines)
            {
                data.Add(new RowData
                {
                    name = machine.name,
                    type = machine.type,
                    isLocalMachine = machine.isLocalMachine,
                    telemetryInstallLocation = machine.telemetryInstallLocation,
                    localAppDataPath = machine.localAppDataPath,
                    schedule = machine.schedule
                });
            }
            isContinueEnabled = false;
            _isPolicyCollectionStart = false;
            _isSiteInfoCollectionStart = false;

            uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The lambda ignores the block's completion task, so a row counts as finished for the
            // block when CollectOrSchedule returns. That happens before its UI result update has
            // run.
            doCollectAction = new ActionBlock<RowData>(row => CollectOrSchedule(row), new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = MAXCONCURRENTCOLLECTION });

            // Every row is queued immediately. The dataflow block, not this loop, limits how many
            // actually run.
            foreach (var machine in data)
            {
                CollectMachineAndHandleUI(machine);
            }
            OnStopButtonClick = new DelegateCommand();
            OnStopButtonClick.ExecuteAction = OnStop;

            OnBackButtonClick = new DelegateCommand();
            OnBackButtonClick.ExecuteAction = OnBack;

            OnContinueButtonClick = new DelegateCommand();
            OnContinueButtonClick.ExecuteAction = OnContinue;

            // Cloud scheduling shows the schedule title and header, and every other flow shows the
            // collection ones. Title and color go straight to the backing fields, without change
            // notifications.
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
            {
                CurrentStatus = ActionPageStatus.Scheduling;
                _pageTitleText = Properties.Resources.ApplyingSchedule;
                _pageTitleColor = "Black";
                StatusHeaderText = Properties.Resources.ScheduleTileTitle;
            }
            else
            {
                CurrentStatus = ActionPageStatus.TelemetryCollecting;
                _pageTitleText = Properties.Resources.TitleCollectPage;
                _pageTitleColor = "Black";
                StatusHeaderText = Properties.Resources.ColumnStatus;
            }

            // No worker has incremented processingCount yet, so this goes through
            // setCompleteStatus. In a collection flow, with done and failed both zero, it shows
            // the progress text formatted with doneCount 0 and data.Count.
            CheckContinueButton();
        }

        public void Report(int value)
        {
        }

        /// <summary>
        /// Writes machines.json into the collection folder, with one entry per successfully
        /// collected machine pointing at its bundle and header files inside the site folder. Any
        /// exception is only logged, so Continue proceeds without the file.
        /// </summary>
        private void generateMachinesJson()
        {
            try
            {
                List<OneMachine> machineList = new List<OneMachine>();

                foreach (KeyValuePair<string, RowData> kvpair in collectedMachines)
                {
                    string zipFile = kvpair.Key + ".zip";
                    // Example: key "host1.example" with site "SiteA" gives bundle
                    // "SiteA/host1.example.zip", header
                    // "SiteA/host1.example.zip/host1.example.json", and uploadHeader the same path
                    // ending in ".upload.json".
                    machineList.Add(new OneMachine
                    {
                        fqdn = kvpair.Key,
                        uploadHeader = RalveVanSiteName + "/" + zipFile + "/" + kvpair.Key + ".upload.json",
                        header = RalveVanSiteName + "/" + zipFile + "/" + kvpair.Key + ".json",
                        bundle = RalveVanSiteName + "/" + zipFile
                    });
                }

                var dic = new Dictionary<string, List<OneMachine>>
                {
                    { "machines", machineList }
                };

                // Produces {"machines":[...]}, with OneMachine's public field names as the JSON
                // keys.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string jsonString = serializer.Serialize(dic);

                File.WriteAllText(Path.Combine(UploadContext.collectionFolder, "machines.json"), jsonString);
                UploadContext.journal.AddMessage(GetType().Name, "machines.json generated.");
            }
            catch (Exception e)
            {
                Common.Logging.Error("Generate machine json failed with exception: " + e.Message);
            }
        }

        /// <summary>
        /// The row button shows Cancel while a collection is running, and Retry or Again once it
        /// has finished. Cancel goes to cancelRow, and any other label re-runs the row from the
        /// start.
        /// </summary>
        public void OnRowActionClick(RowData currentRow)
        {
            var row = currentRow;
            if (row.action == Properties.Resources.RowActionCancel)
            {
                cancelRow(row);
                return;
            }
            // Before a rerun the row leaves its old count. A Done row reduces doneCount, and any
            // other finished status (failed or user-cancelled, both counted in failedCount)
            // reduces failedCount. Without this each retry would be counted twice.
            lock (_lock)
            {
                if (row.status == CollectionStatus.Done)
                {
                    doneCount--;
                }
                else
                {
                    failedCount--;
                }
            }

            // Puts the page back into its working state before the row is re-queued, so a finished
            // page becomes busy again.
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
            {
                CurrentStatus = ActionPageStatus.Scheduling;
            }
            else
            {
                CurrentStatus = ActionPageStatus.TelemetryCollecting;
            }
            CollectMachineAndHandleUI(row);
        }

        /// <summary>
        /// Sets the finished-page state and is reached only when processingCount is zero. Failures
        /// take precedence: with 3 done and 1 failed, the page shows the failure text and warning
        /// icon. Only the scheduling flow also turns the title red.
        /// </summary>
        private void setCompleteStatus()
        {
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
            {
                CurrentStatus = ActionPageStatus.ScheduleDone;
                if (failedCount > 0)
                {
                    StatusText = Properties.Resources.ScheduleFailed;
                    PageTitleText = Properties.Resources.ScheduleDoneWithExceptions;
                    PageTitleColor = "Red";
                    StatusImageSrc = "../Images/Icon/Warning.png";
                }
                else if (doneCount > 0)
                {
                    StatusText = Properties.Resources.StatusScheduleDone;
                    StatusImageSrc = "../Images/Icon/Success.png";
                }
            }
            else
            {
                CurrentStatus = ActionPageStatus.TelemetryCollectDone;
                if (failedCount > 0)
                {
                    StatusText = Properties.Resources.StatusCollectionFail;
                    StatusImageSrc = "../Images/Icon/Warning.png";
                }
                else if (doneCount > 0)
                {
                    StatusText = Properties.Resources.StatusCollectionComplete;
                    StatusImageSrc = "../Images/Icon/Success.png";
                }
                else
                {
                    CurrentStatus = ActionPageStatus.TelemetryCollecting;
                    StatusText = string.Format(Properties.Resources.StatusCollectionProgress, doneCount, data.Count);
                    StatusErrorText = string.Empty;
                    StatusText += Properties.Resources.StatusCollectionProgress2;
                    StatusImageSrc = "Images/Control/info.png";
                }
            }
        }

        /// <summary>
        /// Recomputes the page status and the Continue button from the three counters. It is called
        /// from the constructor, from CollectMachine on a worker thread, from the UI-thread
        /// completion step in CollectOrSchedule, and from cancelRow.
        /// </summary>
        private void CheckContinueButton()
        {

            if (processingCount > 0)
            {
                if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
                {
                    CurrentStatus = ActionPageStatus.Scheduling;
                    StatusText = Properties.Resources.StatusScheduleProgress;
                }
                else
                {
                    CurrentStatus = ActionPageStatus.TelemetryCollecting;
                    // Example: 2 of 5 rows done formats the progress text with (2, 5). The
                    // separate error line appears only when failedCount is above zero; otherwise
                    // the second progress fragment is appended.
                    StatusText = string.Format(Properties.Resources.StatusCollectionProgress, doneCount, data.Count);
                    if (failedCount > 0)
                    {
                        StatusErrorText = string.Format(Properties.Resources.StatusCollectionProgressError, failedCount);
                    }
                    else
                    {
                        StatusErrorText = string.Empty;
                        StatusText += Properties.Resources.StatusCollectionProgress2;
                    }
                }
                StatusImageSrc = "Images/Control/info.png";
            }
            else
            {
                setCompleteStatus();
            }
            // Continue needs at least one success and nothing still running. For example, done 0
            // with failed 4 stays disabled, and done 3 with one row still processing stays
            // disabled until that row ends.
            isContinueEnabled = doneCount > 0 && processingCount <= 0;
        }

        /// <summary>
        /// Two-stage start. The first task runs on the UI scheduler and puts the row into its
        /// working state with a fresh CancellationTokenSource. Its continuation then posts the row
        /// to the dataflow block, so a worker never sees a row without a token or with stale
        /// status.
        /// </summary>
        private void CollectMachineAndHandleUI(RowData row)
        {
            UsageCollection.UsageCollectionContext.OnCollectLog(row.type, 1);

            Task.Factory.StartNew(delegate
            {
                if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
                {
                    // Cancellation for actions
                    row.cancelToken = new CancellationTokenSource();
                    // In scheduling the action label stays empty. cancelRow only acts on rows
                    // labelled Cancel, so schedule rows can't be cancelled from their button.
                    row.action = string.Empty;
                    row.status = CollectionStatus.Working;
                    row.statusText = Properties.Resources.Applying;

                }
                else
                {
                    // A new source per run means a cancellation from an earlier run doesn't carry
                    // over to a retry.
                    row.cancelToken = new CancellationTokenSource();
                    row.status = CollectionStatus.Working;
                    row.action = Properties.Resources.RowActionCancel;
                    row.statusText = Properties.Resources.RowStatusCollecting;
                }

                row.IsCollecting = true;
                row.ForegroundColor = WindowTextColor.grayText;
                row.StatusImageSource = "";
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, uiTaskScheduler)
                .ContinueWith(previousTask => { doCollectAction.SendAsync(row); UploadContext.journal.AddMessage(GetType().Name, "{0} collection or schedule queued.", row.name); }, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs on a dataflow worker thread. A row cancelled while it waited in the block's queue
        /// is skipped here without touching the counters, because cancelRow already moved it from
        /// processing to failed.
        /// </summary>
        private void CollectOrSchedule(RowData row)
        {
            UploadContext.journal.AddMessage(GetType().Name, "{0} collection or schedule request get.", row.name);

            if (row.cancelToken.IsCancellationRequested)
            {
                return;
            }
            var success = false;
            try
            {
                if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
                {
                    success = SetScheduleForMachine(row);
                }
                else
                {
                    success = CollectMachine(row);
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception)
            {
                success = false;
            }

            // The outcome is applied on the UI thread. It updates the row and its count, releases
            // the processing slot, clears the token so the row no longer counts as cancellable,
            // and recomputes the page status.
            Task.Factory.StartNew(delegate
                {
                    if (success) SetSuccessRowStatus(row);
                    else SetFailedRowStatus(row);

                    processingCount--;
                    row.cancelToken = null;

                    CheckContinueButton();
                }, CancellationToken.None, TaskCreationOptions.DenyChildAttach,
                uiTaskScheduler);
        }

        /// <summary>
        /// Counts the row as done and records it for machines.json. In scheduling, the status text
        /// describes the chosen schedule. With frequency None, meaning the schedule was turned off,
        /// the text returns to the default color instead of green.
        /// </summary>
        private void SetSuccessRowStatus(RowData row)
        {
            doneCount++;
            collectedMachines.GetOrAdd(row.name, row);
            row.IsCollecting = false;
            row.ForegroundColor = WindowTextColor.greenSuccess;
            row.status = CollectionStatus.Done;

            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
            {
                row.statusText = Schedule.ScheduleUtil.ScheduleMessageAppliedIs(UploadContext.userSelectedSchedule.frequency,
                                                                                    UploadContext.userSelectedSchedule.day,
                                                                                    UploadContext.userSelectedSchedule.hour,
                                                                                    UploadContext.userSelectedSchedule.minute);
                if (UploadContext.userSelectedSchedule.frequency == Schedule.ScheduleFrequency.None)
                {
                    row.ForegroundColor = WindowTextColor.DefaultTextColor;
                }
            }
            else
            {
                row.action = Properties.Resources.RowActionAgain;
                row.statusText = Properties.Resources.RowStatusSuccess;
                row.StatusImageSource = "../Images/ico-success-16.png";
            }
        }

        /// <summary>
        /// Counts the row as failed and offers Retry. Local machines get the generic failure text,
        /// and remote machines get the ping text in either flow. A usage failure event is sent only
        /// for the Call and CDF flows.
        /// </summary>
        private void SetFailedRowStatus(RowData row)
        {
            failedCount++;
            row.action = Properties.Resources.RowActionRetry;
            row.IsCollecting = false;
            if (row.isLocalMachine)
            {
                row.statusText = Properties.Resources.OperationFailed;
            }
            else
            {
                if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CloudScheduling)
                {
                    row.statusText = Properties.Resources.RowStatusPing;
                }
                else
                {
                    row.statusText = Properties.Resources.RowStatusPing;
                }
            }
            row.ForegroundColor = WindowTextColor.redFailure;
            row.StatusImageSource = "../Images/ico-error-16.png";

            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.Call)
            {
                UsageCollection.UsageCollectionContext.OnCollectLogFailure();
            }
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
            {
                UsageCollection.UsageCollectionContext.OnTraceReproduceFailure();
            }
        }

        /// <summary>
        /// Counts the row as processing. For any frequency other than None it first enables call
        /// home with the upload token, and a false result there stops before the schedule command
        /// is run. Exceptions are journaled and rethrown to CollectOrSchedule, which records a
        /// failure.
        /// </summary>
        private bool SetScheduleForMachine(RowData row)
        {
            // set schedule
            lock (_lock)
            {
                processingCount++;
            }
            var success = false;
            try
            {

                UploadContext.journal.AddMessage(GetType().Name, "{0} set scheduling starts.", row.name);
                //enable schedule
                if (UploadContext.userSelectedSchedule.frequency != Schedule.ScheduleFrequency.None)
                {
                    if (!CallEnableSchedulingCmdlet(row))
                        return false;
                }
                success = CallSchedulingCmdlet(row);
            }
            catch (Exception e)
            {
                UploadContext.journal.AddMessage(GetType().Name, "Exception while setting schedule: {0}", e.Message);
                throw;
            }

            return success;
        }

        private bool CallEnableSchedulingCmdlet(RowData row)
        {
            Common.Logging.Info("Enable Callhome for machine: " + row.name);
            // Single quotes in the token are doubled so it stays inside the PowerShell
            // single-quoted literal; for example a'b becomes 'a''b'. A null token formats as
            // nothing between the quotes.
            var command = string.Format("Enable-ObrotroCallHome -UploadToken '{0}' -Confirm:$false", UploadContext.uploadToken?.Replace("'", "''"));
            if (row.isLocalMachine)
            {
                return PSUtils.ExecutePSScript(command, null);
            }
            // For remote rows the command text becomes a script block that Invoke-Command runs on
            // the machine named by row.name.
            var cmd = new PSCommand();
            var sb = ScriptBlock.Create(command);
            cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
            return PSUtils.ExecutePSCommand(cmd, null);
        }

        /// <summary>
        /// Builds the schedule command from the user's choice. Daily passes a time of day, and
        /// Weekly passes an English day name plus a time. For any other frequency it disables call
        /// home, but only when the machine's current schedule is not None; otherwise the command
        /// stays empty and is still run.
        /// </summary>
        private bool CallSchedulingCmdlet(RowData row)
        {
            string command = string.Empty;
            //exec schedule
            if (UploadContext.userSelectedSchedule.frequency == Schedule.ScheduleFrequency.Daily)
            {
                command = string.Format("Set-ObrotroCallHomeSchedule -UploadFrequency Daily -TimeOfDay {0}", Schedule.ScheduleUtil.GetTimeOfDay(UploadContext.userSelectedSchedule.hour, UploadContext.userSelectedSchedule.minute));
            }
            else if (UploadContext.userSelectedSchedule.frequency == Schedule.ScheduleFrequency.Weekly)
            {
                command = string.Format("Set-ObrotroCallHomeSchedule -UploadFrequency Weekly -DayOfWeek {0}  -TimeOfDay {1}", Schedule.ScheduleUtil.GetDayOfWeekEng(UploadContext.userSelectedSchedule.day), Schedule.ScheduleUtil.GetTimeOfDay(UploadContext.userSelectedSchedule.hour, UploadContext.userSelectedSchedule.minute));
            }
            else
            {
                if (row.schedule.frequency != Schedule.ScheduleFrequency.None)
                    command = "Disable-ObrotroCallHome";
            }
            Common.Logging.Info("Run command on " + row.name + ": " + command);
            if (row.isLocalMachine)
            {
                return PSUtils.ExecutePSScript(command, null);
            }
            var cmd = new PSCommand();
            var sb = ScriptBlock.Create(command);
            cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
            return PSUtils.ExecutePSCommand(cmd, null);
        }


        /// <summary>
        /// Collection pipeline for one row. It collects system info (CDF only), the one-time policy
        /// export, then the type-specific bundle (Linux, provisioning or telemetry plus site data).
        /// It then adds role trace folders, a CDF error placeholder and CDC bundles. Bundles end up
        /// in the site folder named after the machine.
        /// </summary>
        private bool CollectMachine(RowData row)
        {
            lock (_lock)
            {
                processingCount++;
            }
            CheckContinueButton();
            bool success = true;

            // This result is replaced below by the policy result for the first Controller, or by
            // the Linux or provisioning result. Other types combine it with && instead.
            success = CollectSystemInfoAndEventlog(row);

            // The flag is set before the export, so only one Controller row runs it even on retry.
            // Its result then feeds the && in the telemetry branch.
            if (row.type == "Controller" && !_isPolicyCollectionStart)
            {
                _isPolicyCollectionStart = true;
                success = CollectPolicy(row);
            }
            // Linux VDA and Provisioning rows assign success outright, and every other type ANDs
            // it with the earlier steps. The first Controller also collects site information after
            // its telemetry bundle. Because of short-circuiting, this is skipped when an earlier
            // step failed, even though the flag is already set.
            if (row.type == "Linux VDA")
            {
                success = CollectMachineByLinuxTelemetry(row);
            }
            else if (row.type != "Provisioning")
            {
                 if (!_isSiteInfoCollectionStart && row.type.Equals("Controller"))
                {
                    _isSiteInfoCollectionStart = true;
                    success = success && CollectMachineByTelemetry(row) && CollectSiteData(row);
                }
                else
                {
                    success = success && CollectMachineByTelemetry(row);
                }
            }
            else
            {
                success = CollectMachineByPVSCmdlet(row);
            }
            // Trace folders are added into the bundle that has already been moved into the site
            // folder, so these steps run only after a successful collection. Each role check
            // queries the machine by name.
            if (success && PSUtils.IsMachineRoleExist(row.name, "SF"))
            {
                AddStoreFrontTraceFolder(row);
            }
            if (success && PSUtils.IsMachineRoleExist(row.name, "SPA"))
            {
                AddSpaTraceFolder(row);
            }

            // Machines listed in UploadContext.CDFFailedMachines get a CDF.txt placeholder entry
            // in their bundle.
            if (success && GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
            {
                if (UploadContext.CDFFailedMachines.Contains(row.name))
                {
                    ManuallyAddCDFErrorFile(row);
                }
            }
            // Called regardless of outcome; MoveCDCBundles checks success itself before acting.
            MoveCDCBundles(success, row);
            return success;
        }
        
        /// <summary>
        /// Runs only in the CDF flow on the local machine, when CDC is enabled with at least one
        /// tool and a started session. Its output goes to CdcUtil.DefaultPath, which MoveCDCBundles
        /// later merges into the bundle. In every other case it returns true.
        /// </summary>
        private bool CollectSystemInfoAndEventlog(RowData row)
        {
            bool success = true;
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF && row.isLocalMachine && CdcContext.IsCdcEnabled && CdcContext.CollectToolsCount != 0 && CdcContext.IsCollectSessionStarted)
            {
                var command = string.Format("Get-CDCSystemInfo -outputPath {0}", CdcUtil.DefaultPath);
                if (row.isLocalMachine)
                {
                    success = PSUtils.ExecutePSScript($"{command}");
                }
            }
            return success;
        }

        /// <summary>
        /// A false result from the Linux telemetry call returns false at once. An exception there
        /// is only logged, and the method falls through to the move step, whose result becomes the
        /// return value. A move exception deletes this machine's files from the site folder and is
        /// rethrown.
        /// </summary>
        private bool CollectMachineByLinuxTelemetry(RowData row)
        {
            bool success = false;

            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "{0} collection starts.", row.name);
                Logging.Info("Start collection for Machine " + row.name);
                success = LinuxVdaUtil.callLvdaTelemetry(row, row.cancelToken.Token);
                UploadContext.journal.AddMessage(GetType().Name, "{0} collection result: {1}", row.name, success);

                if (!success)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Common.Logging.Error("Exception while calling Telemetry cmdlet to collect Call home bundle: {0}" + e.Message);
                UploadContext.journal.AddMessage(GetType().Name, "Exception while calling Telemetry cmdlet to collect Call home bundle: {0}", e.Message);
            }
            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "copy {0} collection bundle .", row.name);

                success = MoveLvdaBundles(row, row.cancelToken.Token);
            }
            catch (Exception e)
            {
                CleanUpMoveBundles(row);
                UploadContext.journal.AddMessage(GetType().Name, "Exception while moving Call home bundle to collection folder: {0}", e.Message);
                throw;
            }
            UploadContext.journal.AddMessage(GetType().Name, "copy {0} collection bundle result: {1}", row.name, success);
            return success;
        }

        /// <summary>
        /// Runs the collection cmdlet, then moves the bundle back. Any failure or exception clears
        /// the machine's collection folder, and exceptions are rethrown to CollectOrSchedule. A
        /// failed move also deletes this machine's partial files from the site folder.
        /// </summary>
        private bool CollectMachineByTelemetry(RowData row)
        {
            bool success = false;
            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "{0} collection starts.", row.name);
                success = CallTelemetryCmdlet(row, row.cancelToken.Token);
            }
            catch (Exception e)
            {
                CleanUpTelemetryCmdlet(row);
                UploadContext.journal.AddMessage(GetType().Name, "Exception while calling Telemetry cmdlet to collect Call home bundle: {0}", e.Message);
                throw;
            }
            UploadContext.journal.AddMessage(GetType().Name, "{0} collection result: {1}", row.name, success);
            if (!success)
            {
                CleanUpTelemetryCmdlet(row);
                return false;
            }

            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "copy {0} collection bundle back.", row.name);
                // This must come before MoveBundles, because the AOT traces are written into the
                // machine's zip while it is still in the remote collection folder.
                RetreiveAotLogs(row);
                success = MoveBundles(row, row.cancelToken.Token);
            }
            catch (Exception e)
            {
                CleanUpMoveBundles(row);
                UploadContext.journal.AddMessage(GetType().Name, "Exception while moving Call home bundle to collection folder: {0}", e.Message);
                throw;
            }
            UploadContext.journal.AddMessage(GetType().Name, "copy {0} collection bundle result: {1}", row.name, success);
            if (!success)
            {
                CleanUpMoveBundles(row);
            }
            // clean up collection folder on remote machine
            CleanUpTelemetryCmdlet(row);
            return success;
        }

        /// <summary>
        /// Runs the site data collector on the first Controller, moves SiteInfo.zip into the site
        /// folder, inserts the policy files into it and extracts it there. The finally block clears
        /// the machine's collection folder on every path, including rethrown exceptions.
        /// </summary>
        private bool CollectSiteData(RowData row)
        {
            bool success = false;
            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "{0} site info collection starts.", row.name);
                success = CallSiteDataCmdlet(row, row.cancelToken.Token);
                UploadContext.journal.AddMessage(GetType().Name, "{0} site info collection result: {1}", row.name, success);
                if (success)
                {
                    try
                    {
                        UploadContext.journal.AddMessage(GetType().Name, "copy {0} site info collection bundle back.", row.name);
                        success = MoveBundles(row, row.cancelToken.Token, "SiteInfo");
                        // Order matters here: the policy files must be added to SiteInfo.zip
                        // before ExtractAndDeleteSiteInfoZip unpacks it and deletes the archive.
                        MovePolicyToZip(row);
                        ExtractAndDeleteSiteInfoZip();
                    }
                    catch (Exception e)
                    {
                        success = false;
                        CleanUpMoveBundles(row);
                        UploadContext.journal.AddMessage(GetType().Name, "Exception while moving site info bundle to collection folder: {0}", e.Message);
                        throw;
                    }
                    UploadContext.journal.AddMessage(GetType().Name, "copy {0} site info collection bundle result: {1}", row.name, success);
                }
            }
            catch (Exception e)
            {
                success = false;
                UploadContext.journal.AddMessage(GetType().Name, "Exception while calling Site Data cmdlet to collect Site Information for DDC={0} : {1}", row.name, e.Message);
                throw;
            }
            finally
            {
                CleanUpTelemetryCmdlet(row);
            }
            return success;
        }

        /// <summary>
        /// The bundle is written to the collection subfolder of the row's local app data path and
        /// named after the machine; row "host1" gives "...\collection\host1.zip". The cancellation
        /// token is passed to the PowerShell call.
        /// </summary>
        private bool CallTelemetryCmdlet(RowData row, CancellationToken token)
        {
            Common.Logging.Info("Start collection for machine: " + row.name);
            bool success = true;
            string command = "";
            string uploadBundle = Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "collection", row.name);

            // In the CDF flow the .etl test runs on the target machine at run time. The trace
            // folder is passed only when it holds at least one .etl file; otherwise the plain
            // upload command runs.
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
            {
                string cdfTracePath = Path.Combine(row.localAppDataPath, "Obrotro\\Scout\\CDFTrace");
                command = $"if ( Test-Path \"{cdfTracePath}\\*.etl\" ) {{ Start-ObrotroCallHomeUpload -OutputPath  \"{uploadBundle}.zip\" -CDFControlTraces \"{cdfTracePath}\" }} else {{  Start-ObrotroCallHomeUpload -OutputPath  \"{uploadBundle}.zip\"  }}";
            }
            else
            {
                command = $"Start-ObrotroCallHomeUpload -OutputPath \"{uploadBundle}.zip\"";
            }

            if (row.isLocalMachine)
            {
                success = PSUtils.ExecutePSScript(command, token);
            }
            else
            {
                var cmd = new PSCommand();
                var sb = ScriptBlock.Create(command);
                cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
                success = PSUtils.ExecutePSCommand(cmd, token);
            }

            return success;

        }

        /// <summary>
        /// Runs the collector with the SiteDataCollector type into SiteInfo.zip in the collection
        /// folder. The "supportJSONExport" configuration value, false by default, appends the
        /// -SupportJSON switch.
        /// </summary>
        private bool CallSiteDataCmdlet(RowData row, CancellationToken token)
        {
            Common.Logging.Info("Start collecting site info");
            bool success = true;
            var supportJSONExport = AppConfig.getBoolValue("supportJSONExport", false);
            string command = "";
            string uploadBundle = Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "collection", "SiteInfo");

            command = $"Start-ObrotroCallHomeUpload -OutputPath \"{uploadBundle}.zip\" -CollectorType SiteDataCollector ";
            if (supportJSONExport)
            {
                command += " -SupportJSON ";
            }

            if (row.isLocalMachine)
            {
                success = PSUtils.ExecutePSScript(command, token);
            }
            else
            {
                var cmd = new PSCommand();
                var sb = ScriptBlock.Create(command);
                cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
                success = PSUtils.ExecutePSCommand(cmd, token);
            }

            return success;
        }

        /// <summary>
        /// Unlike the telemetry methods, this one turns every exception into a false result instead
        /// of rethrowing. The local export folder is cleared on every path: after a failed export,
        /// and at the end whether or not the move worked.
        /// </summary>
        private bool CollectPolicy(RowData row)
        {
            bool success = false;
            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "Policy collection starts.");
                success = CollectPolicyByCmdlet(row.cancelToken.Token);
            }
            catch (Exception e)
            {
                CleanUpPolicyCmdlet();
                UploadContext.journal.AddMessage(GetType().Name, "Exception while calling Obrotro Group Policy cmdlet to collect policy: {0}", e.Message);
                success = false;
            }
            UploadContext.journal.AddMessage(GetType().Name, "Policy collection result: {0}", success);
            if (!success)
            {
                CleanUpPolicyCmdlet();
                return false;
            }

            try
            {
                UploadContext.journal.AddMessage(GetType().Name, "copy policy files back.");
                success = MovePolicyFiles(row.cancelToken.Token);
            }
            catch (Exception e)
            {
                CleanUpMovePolicyFiles();
                UploadContext.journal.AddMessage(GetType().Name, "Exception while moving policy files to collection folder: {0}", e.Message);
                success = false;
            }
            UploadContext.journal.AddMessage(GetType().Name, "copy policy files result: {0}",success);

            if (!success)
            {
                CleanUpMovePolicyFiles();
            }

            // clean up collection folder on local machine
            CleanUpPolicyCmdlet();

            return success;
        }

        /// <summary>
        /// The export always runs on the local machine, through a PowerShell drive named
        /// LocalFarmGpo for this computer, and writes JSON files into the Policy folder under
        /// LocalAppData. The execution policy change is scoped to the process, so the module import
        /// applies only to this PowerShell run.
        /// </summary>
        private bool CollectPolicyByCmdlet(CancellationToken token)
        {
            Common.Logging.Info("Start collecting policy files.");

            string policySavePath = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "Obrotro\\Scout\\Policy");

            return PSUtils.ExecutePSScript(
                                $"Set-ExecutionPolicy -Scope Process RemoteSigned -Force;Import-Module \".\\TelemetryModule\\Obrotro.GroupPolicy.Commands.psm1\"; "
                            + $"New-PSDrive -name LocalFarmGpo -PSProvider citrixgrouppolicy -controller $env:computername -root . -Scope Global; "
                            + $"Export-CtxGroupPolicy -DriveName LocalFarmGpo -FolderPath \"{policySavePath}\" -Format Json",
                                token);
        }


        /// <summary>
        /// Starts a remote report task through the provisioning snap-in, polls it until it ends,
        /// then moves the bundle back. A missing console directory returns false before anything
        /// starts.
        /// </summary>
        private bool CollectMachineByPVSCmdlet(RowData row)
        {
            // Local rows pass null as the machine name to the PSUtils helpers.
            var remoteMachine = row.isLocalMachine ? null : row.name;
            var consoleTargetDir = PSUtils.GetPVSConsoleTargetDir(remoteMachine, row.cancelToken.Token);
            if (string.IsNullOrEmpty(consoleTargetDir))
            {
                Logging.Error("Cannot get ConsoleTargetDir for machine " + row.name);
                UploadContext.journal.AddMessage(GetType().Name, "Cannot get ConsoleTargetDir for machine {0}", row.name);
                return false;
            }
            Logging.Debug(row.name + " ConsoleTargetDir is " + consoleTargetDir);

            UploadContext.journal.AddMessage(GetType().Name, "{0} collection starts.", row.name);
 
            // ExecuteWithCleanUp<int> throws when the start returns int.MinValue. So a task id
            // reaches the poll loop only after a successful start, and a failed start ends in
            // CollectOrSchedule's failure path.
            var taskId = ExecuteWithCleanUp(() => CallPVSReportBugCmdlet(row, consoleTargetDir, row.cancelToken.Token),
                                            () => CleanUpTelemetryCmdlet(row),
                                           "Start-PVSReportBug error.");
            Logging.Info(row.name + " PVS task id is " + taskId);
            PVSCollectionState state;
            // Polls every 10 seconds and blocks this worker thread meanwhile; the first state
            // check comes only after the first delay. On cancellation the remote task is stopped
            // and the loop ends with state Cancel.
            do
            {
                Task.Delay(10000).Wait();
                if (row.cancelToken.Token.IsCancellationRequested)
                {
                    PSUtils.StopPvsTask(consoleTargetDir, taskId, remoteMachine);
                    state = PVSCollectionState.Cancel;
                }
                else
                {
                    state = PSUtils.GetPVSTaskState(consoleTargetDir, taskId, remoteMachine, row.cancelToken.Token);
                }
                Logging.Info(row.name + " PVS task state is " + state);
            } while (state == PVSCollectionState.Running);
            if (state == PVSCollectionState.Cancel)
            {
                UploadContext.journal.AddMessage(GetType().Name, "{0} collection cancelled by user.", row.name);
                // Throwing OperationCanceledException makes CollectOrSchedule return without
                // updating the counters, because cancelRow already did.
                throw new OperationCanceledException();
            }
            else if (state == PVSCollectionState.Success)
            {
                UploadContext.journal.AddMessage(GetType().Name, "{0} collection success.", row.name);

                UploadContext.journal.AddMessage(GetType().Name, "move {0} PVS collection bundle back.", row.name);
                // A false move result makes ExecuteWithCleanUp delete the local partial files,
                // clear the remote folder and throw InvalidOperationException.
                ExecuteWithCleanUp(() => MoveBundles(row, row.cancelToken.Token),
                                  () => { CleanUpMoveBundles(row); CleanUpTelemetryCmdlet(row); },
                                  "Move PVS bundles back error.");
                UploadContext.journal.AddMessage(GetType().Name, "move {0} PVS bundle success.", row.name);

                // clean up collection folder on remote machine
                CleanUpTelemetryCmdlet(row);

                if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
                {
                    ManuallyAddCDFFiles(row);
                }
                return true;
            }
            // Any other final state fails the row without moving the bundle.
            return false;
        }
        /// <summary>
        /// Runs action and treats three cases as failure: an exception, an int result equal to
        /// int.MinValue, and a bool result of false. In each case cleanUp runs, message is
        /// journaled and logged, and an exception propagates. Other result types are returned
        /// unchecked; for example an int of 42 is returned as is.
        /// </summary>
        private TReturn ExecuteWithCleanUp<TReturn>(Func<TReturn> action, Action cleanUp, string message)
        {
            TReturn result;
            try
            {
                result = action();
            }
            catch (Exception e)
            {
                cleanUp();
                UploadContext.journal.AddMessage(GetType().Name, message + " Exception: {0}", e.Message);
                Logging.Error(message + " Exception: " + e.StackTrace);
                throw;
            }
            // The typeof checks guarantee that the (int)(object) and (bool)(object) unboxing casts
            // below are valid.
            if (typeof(TReturn) == typeof(int))
            {
                if ((int)(object)result == int.MinValue)
                {
                    cleanUp();
                    UploadContext.journal.AddMessage(GetType().Name, message);
                    Logging.Error(message);
                    throw new InvalidOperationException(message);
                }
            }
            else if (typeof(TReturn) == typeof(bool))
            {
                if (!((bool)(object)result))
                {
                    cleanUp();
                    UploadContext.journal.AddMessage(GetType().Name, message);
                    Logging.Error(message);
                    throw new InvalidOperationException(message);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts the report task and returns its task id, or int.MinValue when no id comes back.
        /// </summary>
        private int CallPVSReportBugCmdlet(RowData row, string snapInLocation, CancellationToken token)
        {
            string collectPath = Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "collection");

            // The server name is the host part only: "pvs01.example" becomes "pvs01". In the
            // format string, {3} is the collection path, created first with -Force so the report
            // can be written there.
            var machineName = row.name.Split('.')[0];
            var command = string.Format("Import-Module \"{0}\\Obrotro.PVS.SnapIn.dll\"; New-Item -Path \"{3}\" -ItemType Directory -Force | Out-Null; Start-PvsReportBug -ServerName {1} -Summary {2} -Path \"{3}\"",
                                    snapInLocation, machineName, "Scout-PVS-Collection", collectPath);
            Logging.Debug("Do PVS collection via: " + command);

            var cmd = new PSCommand();
            if (row.isLocalMachine)
            {
                cmd.AddScript(command);
            }
            else
            {
                var sb = ScriptBlock.Create(command);
                cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
            }
            try
            {
                using (var powerShell = System.Management.Automation.PowerShell.Create())
                {
                    powerShell.Commands = cmd;
                    PSDataCollection<PSObject> returns = PSUtils.InvokePS(powerShell, token);
                    // The first returned object's TaskId property is parsed; no output, or a null
                    // first item, yields int.MinValue. A RuntimeException is logged and also
                    // yields int.MinValue. Other exceptions, such as a FormatException from
                    // int.Parse, reach ExecuteWithCleanUp.
                    if (returns.Count > 0 && returns[0] != null)
                    {
                        return int.Parse(returns[0].Properties["TaskId"].Value.ToString());
                    }
                }
            }
            catch (RuntimeException e)
            {
                Logging.Error(e.StackTrace, e);
            }
            return Int32.MinValue;
        }

        /// <summary>
        /// In the CDF flow on the local machine with CDC tools, it zips the CDC output folder into
        /// the machine's existing bundle and then deletes that folder. A missing bundle is only
        /// warned about. Any exception deletes this machine's files from the site folder and is
        /// logged, not rethrown.
        /// </summary>
        private void MoveCDCBundles(bool success, RowData row)
        {

            if (success && GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF && row.isLocalMachine && CdcContext.IsCdcEnabled && CdcContext.CollectToolsCount != 0)
            {
                try
                {
                    var cdcSourcePath = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, row.name + ".zip");

                    if (!System.IO.File.Exists(cdcSourcePath))
                    {
                        string warningMessage = $"ManuallyAddCDFFiles failed: CDFTraces not found since {cdcSourcePath} does not exist.";
                        UploadContext.journal.AddMessage(GetType().Name, warningMessage);

                        Logging.Warning(warningMessage);

                        return;
                    }

                    var cdcTemporaryPath = $@"{CdcUtil.DefaultPath}\";
                    if (Directory.Exists(cdcTemporaryPath))
                    {
                        CdcUtil.ZipDirectoryToExistingFile(cdcSourcePath, cdcTemporaryPath);
                        Directory.Delete(CdcUtil.DefaultPath, true);
                    }
                }
                catch (Exception e)
                {
                    CleanUpMoveBundles(row);
                    UploadContext.journal.AddMessage(GetType().Name, "Move CDC logs failed: {0}", e.Message);
                    Logging.Error("Move CDC logs failed: " + e.Message);
                }

            }
        }

        /// <summary>
        /// Moves the Linux bundle from LinuxVdaUtil.DefaultBundleName into the site folder as
        /// "&lt;machine&gt;.tar.bz2", with -force when a previous copy exists. A missing source
        /// file, or any exception, returns false.
        /// </summary>
        private bool MoveLvdaBundles(RowData row, CancellationToken token, string bundleBaseName = "")
        {
            bool success = false;
            try
            {
                if (string.IsNullOrEmpty(bundleBaseName))
                {
                    bundleBaseName = row.name;
                }
                var bundleName = LinuxVdaUtil.DefaultBundleName;
                var bundleExtension = ".tar.bz2";
                if (File.Exists(bundleName))
                {
                    var destinationBundleName = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, bundleBaseName + bundleExtension);
                    Logging.Debug("Move LinuxVDA bundles from " + bundleName + " to " + destinationBundleName);
                    var command = string.Format("Move-Item \"{0}\" \"{1}\"", bundleName, destinationBundleName);
                    if (File.Exists(destinationBundleName))
                    {
                        command += " -force";
                    }
                    success = PSUtils.ExecutePSScript(command, token);
                }
            }
            catch (Exception e)
            {
                Logging.Error($"Exception caught : {e.Message} with  trace: {e.StackTrace}");
            }
            return success;
        }

        /// <summary>
        /// Moves the CDF trace file and the system info CSV from the provisioning machine's CDF
        /// trace folder into the site folder. A remote machine is read through its administrative
        /// share. The first failing script sets success to false and stops the loop.
        /// </summary>
        private void MovePVSBundles(RowData row, string remoteLocalAppDataPath, CancellationToken token, ref bool success)
        {
            var cdfFileNames = new string[]
                               {
                                   UploadContext.CDFFileNameWithTag(row.name, UploadContext.CdfResultType),
                                   CDFSysInfoCSV
                               };
            foreach (var cdfFileName in cdfFileNames)
            {
                var CDFFile = "";
                if (row.isLocalMachine)
                {
                    CDFFile = Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "CDFTrace", cdfFileName);
                }
                else
                {
                    CDFFile = $@"\\{row.name}\{remoteLocalAppDataPath}\Obrotro\Scout\CDFTrace\{cdfFileName}";
                }
                var combinedCDFFileName = cdfFileName;
                if (cdfFileName.Equals(CDFSysInfoCSV))
                {
                    // Example: for row "host1", SysInfo.csv is stored as "host1SysInfo.csv", so
                    // several machines' CSVs can share the site folder.
                    combinedCDFFileName = row.name + cdfFileName;
                }
                var destinationBundle = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, combinedCDFFileName);
                string command = $"if ( Test-Path \"{CDFFile}\" ) {{ Move-Item \"{CDFFile}\" \"{destinationBundle}\" }}";
                if (File.Exists(destinationBundle))
                {
                    command += " -force";
                }
                if (!PSUtils.ExecutePSScript(command, token))
                {
                    success = false;
                    return;
                }
            }
        }

        /// <summary>
        /// For each of .zip, .json and .upload.json, moves
        /// "&lt;bundleBaseName&gt;&lt;extension&gt;" from the machine's collection folder into the
        /// site folder, creating that folder if needed. Missing source files are skipped. The first
        /// failing move sets success to false and stops.
        /// </summary>
        private void MoveCollectionBundles(RowData row, string remoteLocalAppDataPath, string bundleBaseName, CancellationToken token, ref bool success)
        {
            List<string> targetFileExtensionList = new List<string>();
            targetFileExtensionList.Add(".zip");
            targetFileExtensionList.Add(".json");
            targetFileExtensionList.Add(".upload.json");
            foreach (var targetFileExtension in targetFileExtensionList)
            {
                var uploadBundle = "";
                if (row.isLocalMachine)
                {
                    uploadBundle = Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "collection", bundleBaseName + targetFileExtension);
                }
                else
                {
                    uploadBundle = $@"\\{row.name}\{remoteLocalAppDataPath}\Obrotro\Scout\collection\{bundleBaseName}{targetFileExtension}";
                }
                if (File.Exists(uploadBundle))
                {
                    Logging.Info("Source file:" + uploadBundle);

                    var destFolder = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName);
                    var destinationBundle = Path.Combine(destFolder, bundleBaseName + targetFileExtension);

                    if (!Directory.Exists(destFolder))
                        Directory.CreateDirectory(destFolder);

                    Logging.Info("Des file:" + destinationBundle);
                    var command = $"Move-Item \"{uploadBundle}\" \"{destinationBundle}\"";
                    if (File.Exists(destinationBundle))
                        command += " -force";
                    if (!PSUtils.ExecutePSScript(command, token))
                    {
                        success = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the remote share path and bundle name, moves the collection files, and for
        /// provisioning rows in the CDF flow also moves the CDF trace files. It returns false when
        /// any move script fails.
        /// </summary>
        private bool MoveBundles(RowData row, CancellationToken token, string bundleBaseName = "")
        {
            bool success = true;
            string remoteLocalAppDataPath = "";

            if (!row.isLocalMachine)
            {
                Regex reg = new Regex(@"^[a-z]:\\", RegexOptions.IgnoreCase);
                if (reg.IsMatch(row.localAppDataPath))
                {
                    remoteLocalAppDataPath = row.localAppDataPath.Replace(":", "$");
                    if (remoteLocalAppDataPath.EndsWith("\\"))
                    {
                        remoteLocalAppDataPath = remoteLocalAppDataPath.TrimEnd('\\');
                    }
                }
            }
            if (string.IsNullOrEmpty(bundleBaseName))
            {
                // Provisioning bundles are named after the host part, so "pvs01.example" looks for
                // "pvs01.zip". This matches the short name given to the report cmdlet.
                if (row.type == "Provisioning")
                {
                    //removed domain info
                    bundleBaseName = row.name.Split('.')[0];
                }
                else
                {
                    bundleBaseName = row.name;
                }
            }

            MoveCollectionBundles(row, remoteLocalAppDataPath, bundleBaseName, token, ref success);

            if (row.type == "Provisioning" && GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
            {
                MovePVSBundles(row, remoteLocalAppDataPath, token, ref success);
            }
            return success;
        }

        /// <summary>
        /// Moves the three exported policy JSON files from LocalAppData into the Policy folder of
        /// the collection folder, creating that folder first. The first failing move returns false,
        /// and the remaining files stay where they are.
        /// </summary>
        private bool MovePolicyFiles(CancellationToken token)
        {
            Common.Logging.Info("Move policy files.");
            bool success = true;
            List<string> policyFiles = new List<string>();
            policyFiles.Add("GroupPolicy");
            policyFiles.Add("GroupPolicyConfiguration");
            policyFiles.Add("GroupPolicyFilter");
            if (!Directory.Exists(Path.Combine(UploadContext.collectionFolder, "Policy")))
            {
                Directory.CreateDirectory(Path.Combine(UploadContext.collectionFolder, "Policy"));                
            }
            foreach (string policyType in policyFiles)
            {
                var policyFile = Path.Combine(
                                        Environment.GetEnvironmentVariable("LocalAppData"), "Obrotro", "Scout", "Policy", policyType + ".json");
                var destinationPolicyFile = Path.Combine(UploadContext.collectionFolder, "Policy", policyType + ".json");
                var command = $"Move-Item \"{policyFile}\" \"{destinationPolicyFile}\"";
                if (File.Exists(destinationPolicyFile))
                {
                    command += " -force";
                }
                if (!PSUtils.ExecutePSScript(command, token))
                {
                    success = false;
                    break;
                }
            }
            return success;
        }

		/// <summary>
		/// Adds every file in the collection's Policy folder to SiteInfo.zip under "Site
		/// Info/Policy/", then deletes the Policy folder. Errors are only journaled, so site
		/// collection still counts as successful without the policy files.
		/// </summary>
		private void MovePolicyToZip(RowData row)
		{
            UploadContext.journal.AddMessage(GetType().Name, "Moving Policy Files to Site Info Zip for {0}", row.name);
            try
            {
                using (var zipFile = new FileStream(Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, "SiteInfo.zip"), FileMode.Open))
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(UploadContext.collectionFolder, "Policy"));
                    foreach (FileInfo file in directoryInfo.GetFiles("*"))
                    {
                        archive.CreateEntryFromFile(file.FullName, $"Site Info/Policy/{file.Name}");
                    }
                }
                DirectoryInfo directoryInfoDelete = new DirectoryInfo(Path.Combine(UploadContext.collectionFolder, "Policy"));
                directoryInfoDelete.Delete(true);
 
            }
            catch (Exception e)
            {
                UploadContext.journal.AddMessage(GetType().Name, "Unable to move Policy Files to Site Info Zip for {0} because {1}", row.name, e);
            }
        }

        /// <summary>
        /// Unpacks SiteInfo.zip into the site folder and deletes the archive.
        /// ZipFile.ExtractToDirectory throws when a target file already exists, and that exception
        /// propagates to CollectSiteData.
        /// </summary>
        private void ExtractAndDeleteSiteInfoZip()
        {
            var zipFile = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, "SiteInfo.zip");
            if (File.Exists(zipFile))
            {
                ZipFile.ExtractToDirectory(zipFile, Path.Combine(UploadContext.collectionFolder, RalveVanSiteName));
                File.Delete(zipFile);

            }
        }
        /// <summary>
        /// Reads AOTListener.json from a remote machine's collection folder. When it names a
        /// network-share persist directory, recent trace files from there are added to the
        /// machine's bundle. Local machines are skipped, and a file that can't be parsed is
        /// journaled and ignored.
        /// </summary>
        private void RetreiveAotLogs(RowData row)
        {
            //For AOT Trace, get etl files from its persist directory - it can be a network share.
            if (!row.isLocalMachine)
            {
                string remoteLocalAppDataPath = "";
                Regex reg = new Regex(@"^[a-z]:\\", RegexOptions.IgnoreCase);
                if (reg.IsMatch(row.localAppDataPath))
                {
                    remoteLocalAppDataPath = row.localAppDataPath.Replace(":", "$");
                    if (remoteLocalAppDataPath.EndsWith("\\"))
                    {
                        remoteLocalAppDataPath = remoteLocalAppDataPath.TrimEnd('\\');
                    }
                }
                string remoteAotBundlePath = string.Format(@"\\{0}\{1}\Obrotro\Scout\collection\{2}", row.name, remoteLocalAppDataPath, "AOTListener.json");
                if (File.Exists(remoteAotBundlePath))
                {
                    Dictionary<string, object> aotSetting = null;
                    try
                    {
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        aotSetting = serializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(remoteAotBundlePath));
                    }
                    catch (Exception ex)
                    {
                        UploadContext.journal.AddMessage(GetType().Name, "Exception while reading data from AOTListener.json for machine {0} : {1}", row.name, ex);
                        return;
                    }
                    // Keys are read directly, so a missing key throws KeyNotFoundException, and
                    // TraceInterval must deserialize as an int for the cast. These exceptions
                    // escape to CollectMachineByTelemetry, which clears the folder and rethrows.
                    string persistDirectory = aotSetting["PersistDirectory"].ToString();
                    int timeInterval = (int)aotSetting["TraceInterval"];
                    bool isNetworkShare = (bool)aotSetting["IsNetworkShareDirectory"];
                    string machineName = aotSetting["MachineName"].ToString();
                    if (!string.IsNullOrWhiteSpace(persistDirectory) && isNetworkShare)
                    {

                        CreateAotTraceFilesInZip(row, remoteLocalAppDataPath, persistDirectory, timeInterval, machineName);
                    }
                }
            }

        }
        /// <summary>
        /// Adds each selected trace file to the machine's zip under "AOTTraces". A file that can't
        /// be added directly, for example because it is still locked, is retried through a
        /// temporary copy. Errors opening the zip are only journaled.
        /// </summary>
        private void CreateAotTraceFilesInZip(RowData row, string remoteLocalAppDataPath, string persistDirectory, int interval, string machineName)
        {
            UploadContext.journal.AddMessage(GetType().Name, "Retrieving Logs saved in a network share for remote machine: {0}", row.name);
            List<FileInfo> validFiles = PopulateValidFiles(persistDirectory, interval, machineName);
            try
            {
                var cdfFilePath = string.Format(@"\\{0}\{1}\Obrotro\Scout\collection\", row.name, remoteLocalAppDataPath);
                using (var zipFile = new FileStream($@"{cdfFilePath}{row.name + ".zip"}", FileMode.Open))
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    foreach (var validFile in validFiles)
                    {
                        try
                        {
                            string aotTracePath = Path.Combine("AOTTraces", validFile.Name);
                            archive.CreateEntryFromFile(validFile.FullName, aotTracePath);
                            UploadContext.journal.AddMessage(GetType().Name,"Get AOT trace file: {0}", validFile.Name);
                        }
                        catch (Exception e)
                        {
                            UploadContext.journal.AddMessage(GetType().Name,"Get AOT trace file for {0} failed: {1}", validFile.Name, e.Message);
                            Logging.Error($"Get AOT trace file for {validFile.Name} failed: {e.Message}");
                            CopyInUseTraceFile(archive, Path.Combine(cdfFilePath, "AotTemp"), validFile.FullName);
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(GetType().Name,"{0}: Error while creating AOT Trace files in zip package, Error: {1}", row.name, ex.Message);
            }
        }

        /// <summary>
        /// Copies a trace file into the temporary AotTemp folder next to the bundle, adds the copy
        /// to the zip and deletes it. File.Copy throws when the copy already exists, and every
        /// error is only journaled.
        /// </summary>
        private void CopyInUseTraceFile(ZipArchive zipArchive, string tempAotFolder, string traceFile)
        {
            try {
                if (!Directory.Exists(tempAotFolder)) {
                    Directory.CreateDirectory(tempAotFolder);
                }
                var accessibleFile = Path.Combine(tempAotFolder, Path.GetFileName(traceFile));
                File.Copy(traceFile, accessibleFile);
                Logging.Info($"File {traceFile} copied to {tempAotFolder}");
                var aotTracePath = Path.Combine("AOTTraces", Path.GetFileName(traceFile));
                zipArchive.CreateEntryFromFile(accessibleFile, aotTracePath);
                UploadContext.journal.AddMessage(GetType().Name, "Get AOT trace file retry: {0}", traceFile);
                File.Delete(accessibleFile);
            } catch (Exception exception) {
                UploadContext.journal.AddMessage(GetType().Name,"Error while AOT trace file copy retry: {0}", exception.ToString());
            }
        }

        /// <summary>
        /// Selects non-empty "AOTTrace-&lt;machine&gt;*.etl" files, in descending name order, that
        /// were written within the interval. For example, an interval of 3600 keeps files written
        /// in the last hour; 0 or a negative value uses a fixed 700000-second window. Errors return
        /// whatever was gathered so far.
        /// </summary>
        private List<FileInfo> PopulateValidFiles(string persistDirectory, int interval, string machineName)
        {
            var validFiles = new List<FileInfo>();
            try{
                TimeSpan infinite = TimeSpan.FromSeconds(700000d);
                var aotTraces = new DirectoryInfo(persistDirectory).GetFiles("AOTTrace-" + machineName + "*.etl").OrderByDescending(f => f.FullName).Where(f => f.Length > 0L).ToArray();
                TimeSpan infiniteOrCustomInterval = interval > 0 ? TimeSpan.FromSeconds((double) interval) : infinite;

                foreach (FileInfo file in aotTraces)
                {
                    try
                    {
                        DateTime lastTouchTimeOfTraceFile = file.LastWriteTimeUtc;
                        if (DateTime.UtcNow - lastTouchTimeOfTraceFile < infiniteOrCustomInterval)
                        {
                            validFiles.Add(file);
                        }
                    }
                    catch (Exception e)
                    {
                        UploadContext.journal.AddMessage(GetType().Name,"Failed to process trace file {0} : {1}", file.FullName, e);
                        continue;
                    }
                }
            }
            catch (Exception exception){
                UploadContext.journal.AddMessage(GetType().Name, "Exception while retrieving trace etl files for machine {0} because {1}",machineName, exception);
            }
            return validFiles;
        }
        /// <summary>
        /// Deletes every file in the site folder whose name starts with the machine name, such as
        /// host1.zip, host1.json, host1.upload.json, host1SysInfo.csv and host1.tar.bz2.
        /// EnumerateFiles throws if the site folder doesn't exist.
        /// </summary>
        private void CleanUpMoveBundles(RowData row)
        {

            DirectoryInfo collectionFolder = new DirectoryInfo(Path.Combine(UploadContext.collectionFolder, RalveVanSiteName));
            foreach (FileInfo file in collectionFolder.EnumerateFiles(row.name + "*"))
            {
                file.Delete();
            }

        }

        /// <summary>
        /// Empties the collection's Policy folder after a failed move. It throws if that folder
        /// doesn't exist.
        /// </summary>
        private void CleanUpMovePolicyFiles()
        {
            DirectoryInfo polilcyFolder = new DirectoryInfo(Path.Combine(UploadContext.collectionFolder, "Policy"));
            foreach (FileInfo file in polilcyFolder.EnumerateFiles())
            {
                file.Delete();
            }
        }
        /// <summary>
        /// Deletes everything in the machine's collection folder, remotely through Invoke-Command
        /// for remote rows. The result of the command is ignored.
        /// </summary>
        private void CleanUpTelemetryCmdlet(RowData row)
        {
            Common.Logging.Info("Clean up temp collection.");
            var command = $"Remove-Item -Force -Recurse \"{Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "collection")}\\*\"";
            if (row.isLocalMachine)
            {
                PSUtils.ExecutePSScript(command);
                return;
            }

            var cmd = new PSCommand();
            var sb = ScriptBlock.Create(command);
            cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
            PSUtils.ExecutePSCommand(cmd);
        }

        /// <summary>
        /// Empties the local policy export folder under LocalAppData; the command's result is
        /// ignored.
        /// </summary>
        private void CleanUpPolicyCmdlet()
        {
            Common.Logging.Info("Clean up temp policy files.");
            string clearPolicyFolder = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "Obrotro", "Scout", "policy");

            var command = $"Remove-Item -Force -Recurse \"{clearPolicyFolder}\\*\"";
            PSUtils.ExecutePSScript(command);
        }

        /// <summary>
        /// In the CDF flow only, empties the machine's CDF trace folder locally or through
        /// Invoke-Command. Failures are logged and never propagate, so one machine can't stop the
        /// parallel cleanup in OnContinue.
        /// </summary>
        private void CleanUpCDFCmdlet(RowData row)
        {
            try
            {
                if (GlobalContext.SelectedFlowType != TelemetryService.FlowType.CDF)
                {
                    return;
                }
                Common.Logging.Info("Clean up temp CDF Trace.");

                var command = $"Remove-Item -Force -Recurse \"{Path.Combine(row.localAppDataPath, "Obrotro", "Scout", "CDFTrace")}\\*\"";
                if (row.isLocalMachine)
                {
                    PSUtils.ExecutePSScript(command);
                    return;
                }

                var cmd = new PSCommand();
                var sb = ScriptBlock.Create(command);
                cmd.AddCommand("Invoke-Command").AddParameter("ComputerName", row.name).AddArgument(sb);
                PSUtils.ExecutePSCommand(cmd);
            }
            catch (Exception exception)
            {
                Logging.Error($"{row.name} CleanUpCDFCmdlet failed: {exception.Message}");
            }
        }

        /// <summary>
        /// Copies matching files from sourceFolderPath into a temporary "&lt;machine&gt;.trace"
        /// folder, adds them to the machine's bundle under entryDestFolder/intermediateDestFolder,
        /// and always removes the temporary folder. The copy uses SilentlyContinue, so a missing
        /// log folder adds nothing instead of failing.
        /// </summary>
        private void AddGenericTraceFolder(RowData row, string sourceFolderPath, string entryDestFolder, string intermediateDestFolder)
        {
            Logging.Info($"Start collecting {entryDestFolder} {intermediateDestFolder}.");
            var localProgramFilesTempFolder = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, $"{row.name}.trace");
            try {
                if (Directory.Exists(localProgramFilesTempFolder))
                {
                    Directory.Delete(localProgramFilesTempFolder, true);
                }
                Directory.CreateDirectory(localProgramFilesTempFolder);
                PSUtils.ExecutePSScript($" Copy-Item -ErrorAction SilentlyContinue \"{sourceFolderPath}\" -Destination \"{localProgramFilesTempFolder}\" ");
                using (var zipFile = new FileStream(Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, $"{row.name}.zip"), FileMode.Open))
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    foreach (var file in Directory.GetFiles(localProgramFilesTempFolder))
                    {
                        var entryName = Path.Combine(entryDestFolder, intermediateDestFolder, Path.GetFileName(file));
                        archive.CreateEntryFromFile(file, entryName);
                    }
                }
            }
            catch (Exception exception) {
                Logging.Error($"{row.name} AddStoreFrontTraceFolder failed: {exception.Message}");
            }

            if (Directory.Exists(localProgramFilesTempFolder))
            {
                Directory.Delete(localProgramFilesTempFolder, true);
            }
        }

        private void AddSpaTraceFolder(RowData row)
        {
            foreach (var component in new string[] { "admin", "runtime" })
            {
                var logFolderName = $"spa-{component}";
                var spaTraceLogsPath = row.isLocalMachine
                    ? $@"C:\Program Files\Obrotro\Obrotro Access Security\{component}\{component}Service\logs\{logFolderName}\*.csv"
                    : $@"\\{row.name}\C$\Program Files\Obrotro\Obrotro Access Security\{component}\{component}Service\logs\{logFolderName}\*.csv";
                AddGenericTraceFolder(row, spaTraceLogsPath, "SPA", logFolderName);
            }
        }

        /// <summary>
        /// Adds the .svclog trace files under "StoreFront/trace/" in the bundle, reading remote
        /// machines through the C$ share.
        /// </summary>
        private void AddStoreFrontTraceFolder(RowData row)
        {
            var sf_trace_logs_folderpath = string.Empty;
            if (row.isLocalMachine)
            {
                sf_trace_logs_folderpath = @"C:\Program Files\Obrotro\Receiver StoreFront\Admin\trace\*.svclog";
            }
            else
            {
                sf_trace_logs_folderpath = $@"\\{row.name}\C$\Program Files\Obrotro\Receiver StoreFront\Admin\trace\*.svclog";
            }
            AddGenericTraceFolder(row, sf_trace_logs_folderpath, "StoreFront", "trace");
        }

        /// <summary>
        /// Adds a CDF.txt entry under "CDFTraces/CDFTraces" in the machine's bundle. Errors are
        /// journaled and logged but don't change the row's result.
        /// </summary>
        private void ManuallyAddCDFErrorFile(RowData row)
        {
            try
            {
                using (var zipFile = new FileStream(Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, $"{row.name}.zip"), FileMode.Open))
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    var errorMessage = string.Empty;
                    // Hardcoded to StoreFront because as of right now, that is the only CDF supported machine type that is not PVS.
                    // Since the above statement is true
                    // And we have no way of detecting CDF failures if CDFControl crashed.
                    // Because of this we hardcode it to StoreFront so that we can collect all the logs anyway.
                    if (row.type.Equals("StoreFront"))
                    {
                        errorMessage = Properties.Resources.StoreFrontCDFError;
                    }

                    // For types other than "StoreFront" the message stays empty, so the entry is
                    // written with no content.
                    using (var stream = new MemoryStream())
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Seek(0, SeekOrigin.Begin);

                        var entry = Path.Combine("CDFTraces", "CDFTraces", "CDF.txt");
                        using (var entryStream = archive.CreateEntry(entry).Open())
                        {
                            stream.CopyTo(entryStream);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UploadContext.journal.AddMessage(GetType().Name,"ManuallyAddCDFErrorFile failed for machine {0} : {1}", row.name, exception.Message);
                Logging.Error($"ManuallyAddCDFErrorFile failed on machine {row.name}: {exception.Message}");
            }
        }

        /// <summary>
        /// Moves the loose CDF trace and system info files from the site folder into the
        /// provisioning machine's bundle under "CDFTraces/CDFTraces", using the names without the
        /// machine prefix, and deletes each loose copy. A missing bundle is only warned about.
        /// </summary>
        private void ManuallyAddCDFFiles(RowData row)
        {
            try
            {
                var cdfSourcePath = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, $"{row.name}.zip");

                if (!System.IO.File.Exists(cdfSourcePath))
                {
                    string warningMessage = $"ManuallyAddCDFFiles failed: CDFTraces not found since {cdfSourcePath} does not exist.";
                    UploadContext.journal.AddMessage(GetType().Name, warningMessage);

                    Logging.Warning(warningMessage);

                    return;
                }

                using (var zipFile = new FileStream(cdfSourcePath, FileMode.Open))
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    var cdfFileNames = new string[]
                                       {
                                           UploadContext.CDFFileNameWithTag(row.name, UploadContext.CdfResultType),
                                           CDFSysInfoCSV
                                       };
                    foreach (var cdfFileName in cdfFileNames)
                    {
                        var combinedCDFFileName = cdfFileName;
                        if (cdfFileName.Equals(CDFSysInfoCSV))
                        {
                            combinedCDFFileName = row.name + cdfFileName;
                        }
                        var nonZippedCDFFile = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, combinedCDFFileName);
                        if (File.Exists(nonZippedCDFFile))
                        {
                            var entry = Path.Combine("CDFTraces", "CDFTraces", cdfFileName);
                            archive.CreateEntryFromFile(nonZippedCDFFile, entry);
                            File.Delete(nonZippedCDFFile);
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(GetType().Name, "ManuallyAddCDFFiles failed: {0}", ex.Message);
                Logging.Error("ManuallyAddCDFFiles failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the database files from a provisioning bundle's nested pvs.zip. It extracts
        /// pvs.zip beside the bundle, deletes entries whose second path segment from
        /// CommonUtil.SplitPath is "PVSDatabase" (case-insensitive), and replaces the nested entry.
        /// Errors, including ExtractToFile finding a leftover file, are only logged.
        /// </summary>
        private void DeDuplicateDBFiles(string machineName)
        {
            try
            {
                var bundleTarget = Path.Combine(UploadContext.collectionFolder, RalveVanSiteName, $"{machineName}.zip");
                using (var zipFile = new FileStream(bundleTarget, FileMode.Open))
                using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Update))
                {
                    // decompress nested pvs.zip
                    var pvsZipEntry = archive.GetEntry("pvs.zip");
                    var pvsZipFileName = $@"{bundleTarget}.pvs.zip";
                    pvsZipEntry.ExtractToFile(pvsZipFileName);
                    // operate on pvs.zip
                    using (var pvsZipFile = new FileStream(pvsZipFileName, FileMode.Open))
                    using (var pvsArchive = new ZipArchive(pvsZipFile, ZipArchiveMode.Update))
                    {
                        foreach (var entry in pvsArchive.Entries.ToList())
                        {
                            var pathSegments = CommonUtil.SplitPath(entry.FullName);
                            if (pathSegments.Length >= 2 && pathSegments[1].Equals("PVSDatabase", StringComparison.OrdinalIgnoreCase))
                            {
                                entry.Delete();
                            }
                        }
                    }
                    // overwriting new pvs.zip
                    pvsZipEntry.Delete();
                    archive.CreateEntryFromFile(pvsZipFileName, "pvs.zip");
                    // clean up
                    File.Delete(pvsZipFileName);
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(GetType().Name, "DeDuplicateDBFiles failed: {0}", ex.Message);
                Logging.Error("DeDuplicateDBFiles failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Cancels every row that can be cancelled. Rows still labelled Cancel after cancelRow,
        /// such as one whose token was already cancelled, get the user-stopped status text.
        /// </summary>
        private void cancelCollections()
        {
            foreach (var row in data)
            {
                cancelRow(row);
                if (row.action == Properties.Resources.RowActionCancel)
                {
                    row.statusText = Properties.Resources.RowStatusUser;
                }
            }
        }

        /// <summary>
        /// Acts only on a row showing Cancel whose token isn't cancelled yet. The label check comes
        /// first, so finished rows, whose token is null, are never dereferenced. The row moves from
        /// processing to failed, and Retry is offered. Exceptions are journaled.
        /// </summary>
        private void cancelRow(RowData row)
        {
            try
            {
                if (row.action == Properties.Resources.RowActionCancel && !row.cancelToken.IsCancellationRequested)
                {
                    lock (_lock)
                    {
                        processingCount--;
                        failedCount++;
                    }
                    row.IsCollecting = false;
                    row.status = CollectionStatus.UserCancelled;
                    row.cancelToken.Cancel();
                    row.statusText = Properties.Resources.CollectionStopped;
                    row.ForegroundColor = WindowTextColor.redFailure;
                    row.StatusImageSource = "../Images/ico-error-16.png";
                    row.action = Properties.Resources.RowActionRetry;

                    UploadContext.journal.AddMessage(GetType().Name, "{0} collection cancelled.", row.name);
                }
                Logging.Info("Cancel collecting for [" + row.name + "], working count=" + processingCount);
                CheckContinueButton();
            }
            catch (Exception e)
            {
                UploadContext.journal.AddMessage(GetType().Name, "Exception {0} raised while cancelling colletion for {1}", e.Message, row.name);
            }
        }

        /// <summary>
        /// The order of steps: it clears CDF folders and waits for that, starts de-duplication in
        /// the background, writes machines.json, records the collected machine names, then hands
        /// over through DoContinue.
        /// </summary>
        private void OnContinue(Object sender)
        {
            CleanupCDFFolders (collectedMachines.Values.ToList());

            // Start de-duplicate tasks
            UploadContext.DeDuplicatePVSDatabaseTask = Task.Run(() =>
            {
                // Skip(1) lets the first provisioning machine in the dictionary's enumeration keep
                // its database files while every later one has them removed. The task is stored in
                // UploadContext and isn't awaited here.
                var provisioningMachines = collectedMachines.Values.AsEnumerable()
                                                                   .Where(item => item.type == "Provisioning")
                                                                   .Skip(1);
                Parallel.ForEach(provisioningMachines, parallelOptions: new ParallelOptions { MaxDegreeOfParallelism = MAXCONCURRENTCOLLECTION }, row =>
                {
                    DeDuplicateDBFiles(row.name);
                });
            });

            generateMachinesJson();

            foreach (var item in collectedMachines)
            {
                UploadContext.CollectedMachines.Add(item.Key);
            }

            DoContinue();
        }

        /// <summary>
        /// Parallel.ForEach returns only after every machine's CDF cleanup has run, at most
        /// MAXCONCURRENTCOLLECTION at a time.
        /// </summary>
        private void CleanupCDFFolders(List<RowData> machines)
        {
            Parallel.ForEach(machines, parallelOptions: new ParallelOptions { MaxDegreeOfParallelism = MAXCONCURRENTCOLLECTION }, row =>
            {
                CleanUpCDFCmdlet(row);
            });
        }

        /// <summary>
        /// When something was already collected, the user must confirm, and the default answer is
        /// No. In the Call and CDF flows the site folder is then emptied. Running rows are
        /// cancelled before DoBack.
        /// </summary>
        private void OnBack(Object sender)
        {
            if (doneCount > 0)
            {
                if (MessageBox.Show(Properties.Resources.WarningCollectionBack,
                            Properties.Resources.CaptionWarning,
                            MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No) return;

                if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.Call || GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
                {
                    CleanTempSiteFolder();
                }
            }

            cancelCollections();
            DoBack();
        }

        /// <summary>
        /// Deletes the site folder and recreates it empty. It does nothing if the folder doesn't
        /// exist, and errors are only logged.
        /// </summary>
        private void CleanTempSiteFolder()
        {
            try
            {
                var siteFolder = Path.Combine(UploadContext.collectionFolder, UploadContext.RalveVanSite);
                if (Directory.Exists(siteFolder))
                {
                    Directory.Delete(siteFolder, true);
                    Directory.CreateDirectory(siteFolder);
                }
            }
            catch (Exception e)
            {
                Logging.Error("CleanTempSiteFolder failed: " + e.Message);
            }
        }

        /// <summary>
        /// Records a usage click event for the Call or CDF flow, then cancels every running row;
        /// the page stays open.
        /// </summary>
        private void OnStop(Object sender)
        {
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.Call)
            {
                UsageCollection.UsageCollectionContext.OnElementClick("StopCollect");
            }
            if (GlobalContext.SelectedFlowType == TelemetryService.FlowType.CDF)
            {
                UsageCollection.UsageCollectionContext.OnElementClick("StopTraceReproduce");
            }
            cancelCollections();
        }

        /// <summary>
        /// One entry of machines.json. JavaScriptSerializer writes these public fields as its keys,
        /// with fqdn set to the machine name and the other fields holding site-relative paths.
        /// </summary>
        public class OneMachine
        {
            public string fqdn;
            public string uploadHeader;
            public string header;
            public string bundle;
        }
    }
}
