/*
 * Builds the deduplicated list of machines shown to the user and hands each one to caller-supplied
 * callbacks. RetrieveMachineList adds saved manual machines first, then the local machine typed by
 * InstallationType. On a controller install it then queries the broker over PowerShell for
 * controllers and then VDAs. All names pass through KnownMachines, a case-insensitive set, so the
 * first source to add a name wins. Controllers and manual entries are reported one at a time,
 * while VDAs are reported once as a batch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using ScoutUtil.Models;
using ScoutUtil.Utils.TelemetryService;
using System;
using ScoutUtil.Utils.Common;
using System.Linq;

namespace ScoutUtil.Utils
{
    public class MachineUtil
    {
        public Action<string, string, bool, bool> AddMachineCallback { get; set; }

        public Action<List<RowCDFData>> AddCachedMachineCallback { get; set; }

        public string LocalMachineName { get; set; }

        public InstallationType InstallationType { get; set; }

        /// <summary>
        /// Shared dedupe set for every source; it compares names ignoring case.
        /// </summary>
        public ConcurrentSet<string> KnownMachines { get; } = new ConcurrentSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Number of Linux VDAs found by the last VDA enumeration; each run overwrites it rather
        /// than adding to it.
        /// </summary>
        public int LvdaMachineCount { get; set; }
        public void RetrieveMachineList()
        {
            string machineType;
            foreach (SavedMachine machine in AppConfig.GetSavedMachines("manuallyAddedMachines"))
            {
                // This comparison is case-sensitive, unlike KnownMachines and the controller check
                // further down.
                var isLocalMachine = machine.MachineName == this.LocalMachineName;
                this.AddMachineInDataList(machine.MachineName, machine.MachineType, isLocalMachine, true);
            }
            if (InstallationType == InstallationType.XDDDC)
            {
                machineType = "Controller";
            }
            else if (InstallationType == InstallationType.StoreFront)
            {
                machineType = "StoreFront";
            }
            else if (InstallationType == InstallationType.PVS)
            {
                machineType = "Provisioning";
            }
            else
            {
                machineType = Common.MachineType.MACHINE_TYPE_LOCALMACHINE;
            }
            // The dedupe skips this if the local name was already among the saved machines, so the
            // saved entry keeps its type and manual flag.
            this.AddMachineInDataList(this.LocalMachineName, machineType, true, false);
            if (InstallationType == InstallationType.XDDDC)
            {
                this.retrieveMachineListForDDC();
            }
        }

        /// <summary>
        /// Adds a name to KnownMachines and raises AddMachineCallback. A repeated name, in any
        /// letter case, is logged and ignored. When the callback is unset, the name is still
        /// recorded.
        /// </summary>
        public void AddMachineInDataList(string name, string type, bool isLocalMachine, bool isManuallyAdded)
        {
            if (this.KnownMachines.Contains(name))
            {
                Logging.Debug(name + " already known, skip it.");
                return;
            }

            this.KnownMachines.Add(name);

            this.AddMachineCallback?.Invoke(name, type, isLocalMachine, isManuallyAdded);

        }

        private void retrieveDDCListForDDC(Runspace rs)
        {
            Pipeline pipeline = rs.CreatePipeline();
            Command command = new Command("Get-BrokerController");
            command.Parameters.Add(new CommandParameter("Property", new string[] { "DNSName" }));
            pipeline.Commands.Add(command);

            foreach (var ddcResult in this.InvokeDdcPipe(pipeline))
            {
                // Names arrive lowercased from invokePipe, so the Equals below ignores case either
                // way.
                string ddcName = ddcResult["DNSName"];
                if (string.IsNullOrWhiteSpace(ddcName))
                {
                    continue;
                }

                if (this.KnownMachines.Contains(ddcName))
                {
                    UploadContext.journal.AddMessage(this.GetType().Name, "Skip machine {0} because it is already in the list", ddcName);
                    continue;
                }

                var isLocalMachine = ddcName.Equals(this.LocalMachineName, StringComparison.OrdinalIgnoreCase);
                this.AddMachineInDataList(ddcName, "Controller", isLocalMachine, false);
            }
        }

        private void retrieveVDAListForDDC(Runspace rs)
        {
            List<RowCDFData> cachedMachineList = new List<RowCDFData>();
            Pipeline pipeline = rs.CreatePipeline();

            Command command = new Command("Get-BrokerMachine");

            // get the maxVDA settings from appConfig file
            int maxVDA = AppConfig.getIntValue(AppConfig.maxVDAKey, AppConfig.defaultMaxVDA);
            // Caps how many machines the broker returns; the limit comes from config, with a
            // default when none is set.
            command.Parameters.Add(new CommandParameter("MaxRecordCount", maxVDA));

            command.Parameters.Add(new CommandParameter("Property", new string[] { "DNSName", "SessionSupport", "OSType" }));
            pipeline.Commands.Add(command);

            var vdaSearchResultList = this.InvokeVdaPipe(pipeline);
            int lvdaMachineNum = 0;

            foreach (var vdaResult in vdaSearchResultList)
            {
                string vdaName = vdaResult["DNSName"];

                if (string.IsNullOrWhiteSpace(vdaName) || this.KnownMachines.Contains(vdaName))
                {
                    string message = string.IsNullOrEmpty(vdaName) ? "Skip machine because no DNSName provided" : "Skip machine {0} because it is already in the list";
                    UploadContext.journal.AddMessage(
                        this.GetType().Name, message, vdaName);
                    continue;
                }

                string osType = vdaResult["OSType"];
                string machineType = "";
                // OSType is lowercased by invokePipe, so a value containing Windows in any case
                // matches. A missing or empty OSType is also treated as Windows, and every other
                // value counts as a Linux VDA.
                if(string.IsNullOrEmpty(osType) || osType.Contains("windows"))
                {
                    machineType = "Windows VDA";
                }
                else
                {
                    machineType = "Linux VDA";
                    lvdaMachineNum ++;
                }

                cachedMachineList.Add(new RowCDFData { name = vdaName, type = machineType, isLocalMachine = false, IsManuallyAdded = false, AllowedToRemove = false });
                // Each name goes into KnownMachines per row rather than through
                // AddMachineInDataList. So a duplicate later in the same result is skipped, and no
                // per-machine callback fires; the whole list goes out in one
                // AddCachedMachineCallback call.
                this.KnownMachines.Add(vdaName);
            }
            this.LvdaMachineCount = lvdaMachineNum;
            AddCachedMachineCallback?.Invoke(cachedMachineList);
        }

        /// <summary>
        /// Controllers are enumerated before VDAs, so a name returned by both is listed as a
        /// controller. If the snap-in fails to load, the error goes to the journal and nothing is
        /// enumerated.
        /// </summary>
        private void retrieveMachineListForDDC()
        {
            UploadContext.journal.AddMessage(this.GetType().Name, "Start to enumerate machine list for DDC.");
            using (Runspace rs = RunspaceFactory.CreateRunspace())
            {
                rs.Open();
                PSSnapInException exception = this.AddPSSnapIn(rs);

                if (exception == null)
                {
                    this.retrieveDDCListForDDC(rs);
                    this.retrieveVDAListForDDC(rs);
                }
                else
                {
                    UploadContext.journal.AddMessage(this.GetType().Name, "Error while enumerating machine list: {0}", exception.Message);
                }

                rs.Close();
            }
            UploadContext.journal.AddMessage(this.GetType().Name, "End of enumerate machine list for DDC.");
        }
        
        /// <summary>
        /// This method is virtual, as are the two Invoke methods, so a subclass can replace the
        /// PowerShell calls. It returns the snap-in load error, or null on success.
        /// </summary>
        public virtual PSSnapInException AddPSSnapIn(Runspace rs)
        {
            PSSnapInException exception;
            rs.RunspaceConfiguration.AddPSSnapIn("Obrotro.Broker.Admin.V2", out exception);
            Logging.Info("Obrotro.Broker.Admin.V2 imported, start to enumerate machines.");
            return exception;
        }

        /// <summary>
        /// Turns each returned object into a dictionary with one entry per requested property name.
        /// A null property value stays null and every other value is lowercased, so Host01 becomes
        /// host01.
        /// </summary>
        private List<Dictionary<string, string>> invokePipe(Pipeline pipe, string[] propertyNames)
        {
            Collection<PSObject> results = pipe.Invoke();

            var convertedResult = new List<Dictionary<string, string>>();
            foreach (var result in results)
            {
                Dictionary<string, string> propertyValues = new Dictionary<string, string>();
                foreach(string name in propertyNames){
                    propertyValues.Add(name, result.Properties[name].Value == null ? null : (result.Properties[name].Value as string).ToLower());
                }
                convertedResult.Add(propertyValues);
            }

            return convertedResult;
        }
        public virtual List<Dictionary<string, string>> InvokeDdcPipe(Pipeline pipe)
        {
            return this.invokePipe(pipe, new string[] { "DNSName" });
        }
        public virtual List<Dictionary<string, string>> InvokeVdaPipe(Pipeline pipe)
        {
            return this.invokePipe(pipe, new string[] { "DNSName", "OSType" });
        }
    }
}
