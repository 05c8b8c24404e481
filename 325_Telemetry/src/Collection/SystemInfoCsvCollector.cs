/*
 * Records process activity to a tab-separated file. On Start, a background thread recreates the
 * file with a header and writes one row per running process from a WMI Win32_Process query. It
 * then watches WMI creation and deletion events and appends a row for each. Every row starts with
 * p and a flag (Snapshot, Creation or Deletion), then the process's property values, then a string
 * of its loaded modules. The watchers start only if the snapshot succeeded, and stop requires them
 * to be running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using System.Threading;

namespace Telemetry.Collection
{
    public class SystemInfoCsvCollector
    {
        /// <summary>
        /// Column names for the header row, read from configuration when the object is built; data
        /// rows do not use this list and take the WMI properties in the order WMI returns them.
        /// </summary>
        private readonly List<string> CDF_Win32_Process = Configuration.Current.SystemInfoCsvHeader;
        private readonly string FileName;
        private readonly string Separator = "\t";

        /// <summary>
        /// Both watchers are created and started by run on the background thread and stopped by
        /// stop.
        /// </summary>
        protected ManagementEventWatcher mCreationWatcher, mDeletionWatcher;

        public SystemInfoCsvCollector(string OutputPath)
        {
            // isRunning starts false, so stop throws until run has started both watchers.
            this.isRunning = false;
            FileName = OutputPath;
        }

        private bool isRunning { get; set; }

        /// <summary>
        /// Creates or truncates the file and writes p, CreateDelete and the configured names; with
        /// the names Name and ProcessId the line is p, CreateDelete, Name, ProcessId joined by
        /// tabs. Errors go only to the trace.
        /// </summary>
        private void initSysteminfoHeader()
        {
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                using (var fwrite = new StreamWriter(fileStream))
                {
                    // The StreamWriter now owns the stream and disposes it, so the local is
                    // cleared to keep finally from disposing it a second time; if the writer
                    // constructor throws, finally still closes the stream.
                    fileStream = null;
                    var sb = new StringBuilder();
                    sb.AppendFormat("{0}{1}{2}{3}", "p", Separator, "CreateDelete", Separator);
                    foreach (var prop in CDF_Win32_Process) sb.AppendFormat("{0}{1}", prop, Separator);
                    // Drops the trailing tab left by the loop.
                    sb.Remove(sb.Length - 1, 1);
                    fwrite.WriteLine(sb.ToString());
                    fwrite.Close();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("init header string" + ex.Message);
            }

            finally
            {
                if (fileStream != null) fileStream.Dispose();
            }
        }

        /// <summary>
        /// Appends one line per inner list, prefixed with p and ProcessFlag. Exceptions are not
        /// caught here and reach the caller, and the method returns true whenever it returns
        /// normally.
        /// </summary>
        private bool WriteToSysInfoCSVFile(List<List<string>> ProcessInfo, string ProcessFlag)
        {
            Stream fileStream = null;
            try
            {
                // FileShare.Write lets other writers hold the file open at the same time as this
                // append.
                fileStream = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.Write);
                using (var fwrite = new StreamWriter(fileStream))
                {
                    fileStream = null;
                    //loop all processes
                    foreach (var inner in ProcessInfo)
                    {
                        //string of all processInfo
                        var sb = new StringBuilder();
                        sb.AppendFormat("{0}{1}{2}{3}", "p", Separator, ProcessFlag, Separator);
                        foreach (var prop in inner) sb.AppendFormat("{0}{1}", prop, Separator);
                        sb.Remove(sb.Length - 1, 1);
                        fwrite.WriteLine(sb.ToString());
                    }

                    fwrite.Close();
                }
            }
            finally
            {
                if (fileStream != null) fileStream.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Joins each module as name*description*company*version*path*size followed by |, so two
        /// modules give a...|b...| with a trailing bar. Any failure, such as a process that has
        /// already exited or denies access to its modules, yields an empty string.
        /// </summary>
        public static string GetModules(uint processId)
        {
            try
            {
                var pm = Process.GetProcessById((int) processId).Modules;
                var sb_pm = new StringBuilder(2048);
                foreach (ProcessModule md in pm)
                    sb_pm.AppendFormat("{0}*{1}*{2}*{3}*{4}*{5}|", md.ModuleName, md.FileVersionInfo.FileDescription,
                        md.FileVersionInfo.CompanyName, md.FileVersionInfo.FileVersion, md.FileName, md.ModuleMemorySize);
                return sb_pm.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Writes one Snapshot row per process. If the query, a property conversion or the file
        /// write throws, it prints the message to the console and returns false, and run then never
        /// starts the watchers.
        /// </summary>
        private bool TakeCurrentSnapshot()
        {
            try
            {
                var selectQuery = new ManagementObjectSearcher("Select * From Win32_Process");
                var processes = selectQuery.Get();

                var ProcessInfo = new List<List<string>>();

                foreach (var process in processes)
                {
                    var pds = process.Properties;
                    var processProperties = new List<string>();
                    var queryCreationtime = new StringBuilder();
                    var ProcessModules = "";

                    foreach (var pd in pds)
                    {
                        var sb = new StringBuilder(2048);

                        // WMI gives CreationDate as yyyymmddHHMMSS.ffffff followed by a UTC
                        // offset. The substrings rebuild it as mm/dd/yyyy HH:MM:SS.ffffff, with
                        // the last piece taking nine characters for seconds and fraction and
                        // dropping the offset. A null CreationDate skips this branch and is
                        // written as an empty column.
                        if (string.Compare(pd.Name.ToString(), "CreationDate") == 0 && pd.Value != null)
                        {
                            var temp = pd.Value.ToString();
                            queryCreationtime.AppendFormat("{0}/{1}/{2} {3}:{4}:{5}", temp.Substring(4, 2), //month
                                temp.Substring(6, 2), //day
                                temp.Substring(0, 4), //year
                                temp.Substring(8, 2), //hour
                                temp.Substring(10, 2), //minute
                                temp.Substring(12, 9)); //s
                            processProperties.Add(queryCreationtime.ToString());
                            continue;
                        }

                        // The value is unboxed as uint, matching the WMI type of ProcessId; the id
                        // is still written as its own column below, and its module list goes in
                        // the final column.
                        if (string.Compare(pd.Name.ToString(), "ProcessId") == 0)
                            ProcessModules = GetModules((uint) pd.Value);
                        //default
                        sb.AppendFormat("{0}", pd.Value);
                        processProperties.Add(sb.ToString());
                    }

                    // The module string always takes the last column, after all WMI properties.
                    processProperties.Add(ProcessModules);
                    ProcessInfo.Add(processProperties);
                }

                WriteToSysInfoCSVFile(ProcessInfo, "Snapshot");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one Creation row from the event's TargetInstance with the same date handling as
        /// the snapshot, except that the TerminationDate column is filled with the current local
        /// time in M/d/yyyy H:mm:ss instead of its WMI value.
        /// </summary>
        private void CreationHandleEvent(object sender, EventArrivedEventArgs e)
        {
            var ProcessInfo = new List<List<string>>();
            var inner = new List<string>();
            var ProcessModules = "";
            foreach (var pd in ((ManagementBaseObject) e.NewEvent["TargetInstance"]).Properties)
            {
                var sb = new StringBuilder(2048);
                var tempcreationtime = new StringBuilder();
                if (string.Compare(pd.Name.ToString(), "CreationDate") == 0 && pd.Value != null)
                {
                    var temp = pd.Value.ToString();
                    tempcreationtime.AppendFormat("{0}/{1}/{2} {3}:{4}:{5}", temp.Substring(4, 2), //month
                        temp.Substring(6, 2), //day
                        temp.Substring(0, 4), //year
                        temp.Substring(8, 2), //hour
                        temp.Substring(10, 2), //minute
                        temp.Substring(12, 9)); //s
                    inner.Add(tempcreationtime.ToString());
                    continue;
                }

                if (string.Compare(pd.Name.ToString(), "ProcessId") == 0)
                    ProcessModules = GetModules((uint) pd.Value);


                if (string.Compare(pd.Name.ToString(), "TerminationDate") == 0)
                {
                    var localtime = DateTime.Now;
                    inner.Add(localtime.ToString("M/d/yyyy H:mm:ss"));
                }
                //default
                else
                {
                    sb.AppendFormat("{0}", pd.Value);
                    inner.Add(sb.ToString());
                }
            }

            inner.Add(ProcessModules);
            ProcessInfo.Add(inner);
            WriteToSysInfoCSVFile(ProcessInfo, "Creation");
        }

        /// <summary>
        /// Subscribes to __InstanceCreationEvent for Win32_Process with a one-second polling
        /// interval; each arriving event runs CreationHandleEvent.
        /// </summary>
        private void GetProcessCreationEvent()
        {
            mCreationWatcher = new ManagementEventWatcher();
            var creationQuery = new WqlEventQuery("__InstanceCreationEvent",
                new TimeSpan(0, 0, 1),
                @"TargetInstance isa ""Win32_Process""");
            mCreationWatcher.Query = creationQuery;
            mCreationWatcher.EventArrived +=
                new EventArrivedEventHandler(CreationHandleEvent);
            mCreationWatcher.Start();
        }

        /// <summary>
        /// Same row layout as CreationHandleEvent but flagged Deletion; here too the
        /// TerminationDate column holds the local time at which the event was handled.
        /// </summary>
        private void DeletionHandleEvent(object sender, EventArrivedEventArgs e)
        {
            var ProcessInfo = new List<List<string>>();
            var inner = new List<string>();
            var ProcessModules = "";
            foreach (var pd in ((ManagementBaseObject) e.NewEvent["TargetInstance"]).Properties)
            {
                var sb = new StringBuilder(2048);
                var tempcreationtime = new StringBuilder();
                if (string.Compare(pd.Name.ToString(), "CreationDate") == 0 && pd.Value != null)
                {
                    var temp = pd.Value.ToString();
                    tempcreationtime.AppendFormat("{0}/{1}/{2} {3}:{4}:{5}", temp.Substring(4, 2), //month
                        temp.Substring(6, 2), //day
                        temp.Substring(0, 4), //year
                        temp.Substring(8, 2), //hour
                        temp.Substring(10, 2), //minute
                        temp.Substring(12, 9)); //s
                    inner.Add(tempcreationtime.ToString());
                    continue;
                }

                if (string.Compare(pd.Name.ToString(), "ProcessId") == 0)
                    ProcessModules = GetModules((uint) pd.Value);


                if (string.Compare(pd.Name.ToString(), "TerminationDate") == 0)
                {
                    var localtime = DateTime.Now;
                    inner.Add(localtime.ToString("M/d/yyyy H:mm:ss"));
                }
                //default
                else
                {
                    sb.AppendFormat("{0}", pd.Value);
                    inner.Add(sb.ToString());
                }
            }

            inner.Add(ProcessModules);
            ProcessInfo.Add(inner);
            WriteToSysInfoCSVFile(ProcessInfo, "Deletion");
        }

        /// <summary>
        /// Mirror of GetProcessCreationEvent for __InstanceDeletionEvent, with the same one-second
        /// polling interval.
        /// </summary>
        private void GetProcessDeletionEvent()
        {
            mDeletionWatcher = new ManagementEventWatcher();
            var deletionQuery = new WqlEventQuery("__InstanceDeletionEvent",
                new TimeSpan(0, 0, 1),
                @"TargetInstance isa ""Win32_Process""");
            mDeletionWatcher.Query = deletionQuery;
            mDeletionWatcher.EventArrived += new EventArrivedEventHandler(DeletionHandleEvent);
            mDeletionWatcher.Start();
        }

        /// <summary>
        /// Order matters here. The old file is removed and the header written before any row is
        /// appended, and the watchers start only after the snapshot, so snapshot rows come first.
        /// isRunning is set on this background thread.
        /// </summary>
        private void run()
        {
            if (File.Exists(FileName)) File.Delete(FileName);
            initSysteminfoHeader();
            if (TakeCurrentSnapshot())
            {
                GetProcessCreationEvent();
                GetProcessDeletionEvent();
                this.isRunning = true;
            }
            else
            {
                this.isRunning = false;
            }
        }

        /// <summary>
        /// Returns at once, since run executes on a background thread that does not keep the
        /// process alive. isRunning becomes true only after run finishes its snapshot, so a stop
        /// called before then throws.
        /// </summary>
        public void Start()
        {
            var server_thread = new Thread(new ThreadStart(this.run)) {IsBackground = true};
            server_thread.Start();
        }

        /// <summary>
        /// Stops both watchers. Throws InvalidOperationException when not running, including after
        /// a failed snapshot or a second stop.
        /// </summary>
        public void stop()
        {
            if (this.isRunning)
            {
                this.mCreationWatcher.Stop();
                this.mDeletionWatcher.Stop();
                this.isRunning = false;
            }
            else
                throw new InvalidOperationException("SystemInfo.csv is not collecting.");
        }
    }
}
