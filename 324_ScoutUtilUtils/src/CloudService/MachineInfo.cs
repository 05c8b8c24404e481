/*
 * Keeps a list of discovered machines, each a name and a type, in one JSON file whose folder
 * defaults to HealthCheckConstants.DiscoveredMachineFileDirPath and whose name comes from
 * HealthCheckConstants.DiscoveredMachineListFileName. Loading reads and deserializes the whole
 * file. Removal loads the list, drops one entry and writes everything back. Saving always
 * overwrites the file, so it holds only the last list written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;

namespace ScoutUtil.Utils.CloudService
{
    public class MachineInfo
    {
        public string MachineName { get; set; }
        public string MachineType { get; set; }
    }

    public static class RetrieveMachineListUtils
    {
        /// <summary>
        /// Returns an empty list when the file is absent, or when reading or parsing throws; the
        /// error is logged and not rethrown.
        /// </summary>
        public static List<MachineInfo> LoadMachineListFromLocalFile(string jsonFileDirPath = null)
        {
            var machineInfoList = new List<MachineInfo>();
            try
            {
                jsonFileDirPath = jsonFileDirPath ?? HealthCheckConstants.DiscoveredMachineFileDirPath;
                var savePath = Path.Combine(jsonFileDirPath, HealthCheckConstants.DiscoveredMachineListFileName);
                if (File.Exists(savePath))
                {
                    var machineListInJson = File.ReadAllText(savePath);
                    Logging.Debug(string.Format("Load machine list form Json file: {0}", machineListInJson));
                    machineInfoList = JsonConvert.DeserializeObject<List<MachineInfo>>(machineListInJson);
                }
            }
            catch (Exception ex)
            {
                Logging.Error(string.Format("Load Local saved Machine list failed, reason: {0}", ex.Message));
            }

            return machineInfoList;
        }

        public static void RemoveMachineFromLocalFile(string machineName, string type, string jsonFileDirPath = null)
        {
            // The file is rewritten even when no entry matched, and exceptions from the save are
            // not caught here.
            var allMachineList = LoadMachineListFromLocalFile(jsonFileDirPath);
            foreach (MachineInfo info in allMachineList)
            {
                // Only the first entry matching both name and type, compared case-sensitively, is
                // removed; the break is needed because removing from a List inside foreach makes
                // the next iteration throw.
                if (info.MachineName.Equals(machineName) && info.MachineType.Equals(type))
                {
                    allMachineList.Remove(info);
                    break;
                }
            }

            SaveMachineInfoListToLocal(allMachineList, jsonFileDirPath);
        }

        private static void SaveMachineInfoListToLocal(List<MachineInfo> machineList, string jsonFileDirPath = null)
        {
            // A null folder falls back to the same default that loading uses, so both methods
            // reach the same file.
            jsonFileDirPath = jsonFileDirPath ?? HealthCheckConstants.DiscoveredMachineFileDirPath;
            if (!Directory.Exists(jsonFileDirPath))
            {
                Directory.CreateDirectory(jsonFileDirPath);
            }

            var json = JsonConvert.SerializeObject(machineList);
            File.WriteAllText(Path.Combine(jsonFileDirPath, HealthCheckConstants.DiscoveredMachineListFileName), json);
        }

        /// <summary>
        /// Every name gets the same type and the result replaces the whole file, so entries of
        /// other types saved earlier are dropped.
        /// </summary>
        public static void SaveMachineListToLocal(List<string> machineList, string machineType, string jsonFileDirPath = null)
        {
            try
            {
                var machineInfoList = new List<MachineInfo>();
                foreach (var machine in machineList)
                {
                    MachineInfo machineInfo = new MachineInfo
                    {
                        MachineName = machine,
                        MachineType = machineType
                    };
                    machineInfoList.Add(machineInfo);
                }
                SaveMachineInfoListToLocal(machineInfoList, jsonFileDirPath);
            }
            catch (Exception ex)
            {
                Logging.Error(string.Format("Save machine list in local failed, reason: {0}", ex.Message));
            }
        }
    }
}
