/*
 * Installer custom actions that add a virtual service account to the local Performance Log Users
 * group, give it read access to a report folder under ProgramData and restart that service, and
 * that later remove the membership and the folder access again. Other actions delete telemetry
 * registry keys under HKLM, remove install-reference values that are missing or empty, record an
 * installation time and log service, domain and file-version state. Most actions wrap their work
 * in try blocks and return Success, so failures are logged or dropped rather than failing the
 * installation. GetGroupEntries supplies the group, whose name is resolved from its well-known
 * SID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

using Microsoft.Win32;
using Microsoft.Deployment.WindowsInstaller;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices;
using System.Globalization;
using System.ServiceProcess;

namespace CustomActions
{
    public class CustomActions
    {
        /// <summary>
        /// Adds the account to each group from GetGroupEntries, grants it ReadAndExecute on the
        /// report folder, then stops and starts the service, so the process runs with a token that
        /// includes the new group. One outer try covers every step, so an exception from Add, Stop
        /// or either wait skips everything after it and the action still returns Success.
        /// </summary>
        [CustomAction]
        public static ActionResult ConfigureUser(Session session)
        {
            try
            {
                session.Log("ConfigureUser starting...");
                foreach (DirectoryEntry de in GetGroupEntries())
                {
                    // Invoke calls the ADSI group's Add method with the member's WinNT path; the
                    // string array becomes the argument list, so Add receives one argument.
                    de.Invoke("Add", new string[] { "WinNT://NT SERVICE/ObrotroTelemetryService" });
                }
                // set rights to folder for access reports.
                try
                {
                    // The folder step has its own empty catch, so a missing folder or an ACL
                    // failure does not prevent the service restart below.
                    string reportFolder = Environment.ExpandEnvironmentVariables("%programdata%\\Obrotro\\CDF\\Reports");
                    DirectorySecurity ds = Directory.GetAccessControl(reportFolder);
                    // ContainerInherit with ObjectInherit makes the rule apply to subfolders and
                    // files, including reports written later. AddAccessRule only changes the
                    // in-memory descriptor, and SetAccessControl below writes it to disk.
                    ds.AddAccessRule(new FileSystemAccessRule("NT SERVICE\\ObrotroTelemetryService",
                        FileSystemRights.ReadAndExecute,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow));
                    Directory.SetAccessControl(reportFolder, ds);
                }
                catch (System.Exception)
                {
                }
                ServiceController sc = new ServiceController("ObrotroTelemetryService");
                // Stop throws if the service is not running or does not exist, and WaitForStatus
                // throws if the status is not reached within 5 seconds. Either exception lands in
                // the outer catch and leaves the service in whatever state it was in.
                sc.Stop();
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
            }
            catch (System.Exception)
            {
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Reverses ConfigureUser: removes the account from each group, then removes the folder's
        /// allow rule. The two steps have separate catches, so a failed group removal still lets
        /// the ACL step run. The service is not restarted here.
        /// </summary>
        [CustomAction]
        public static ActionResult RemoveUser(Session session)
        {
            try
            {
                session.Log("RemoveUser starting...");
                foreach (DirectoryEntry de in GetGroupEntries())
                {
                    de.Invoke("Remove", new string[] { "WinNT://NT SERVICE/ObrotroTelemetryService" });
                }
            }
            catch (System.Exception)
            {
            }
            try
            {
                string reportpath = Environment.ExpandEnvironmentVariables("%programdata%\\Obrotro\\CDF\\Reports");
                DirectorySecurity ds = Directory.GetAccessControl(reportpath);
                // The rule to remove is described by this identity, ReadAndExecute and Allow. The
                // change stays in memory until SetAccessControl writes it.
                ds.RemoveAccessRuleSpecific(new FileSystemAccessRule("NT SERVICE\\ObrotroTelemetryService",
                                    FileSystemRights.ReadAndExecute,
                                    AccessControlType.Allow));
                Directory.SetAccessControl(reportpath, ds);

            }
            catch (System.Exception)
            {
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Deletes three things under HKLM Software: the TelemetryService tree below Install, the
        /// whole Telemetry tree, and the single VdaCEIP key. Each deletion has its own try and log,
        /// so one failure does not block the others. Passing false makes an absent subkey a no-op.
        /// An absent parent makes OpenSubKey return null, and the resulting exception is logged.
        /// </summary>
        [CustomAction]
        public static ActionResult RemoveTelemetryRegistry(Session session)
        {
            // if there is a 64 bit operating system, we should clean the 64 bit registry view.

            RegistryKey localKey = Registry.LocalMachine;
            if (Environment.Is64BitOperatingSystem)
                localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            try
            {
                using (RegistryKey parentKey = localKey.OpenSubKey("Software\\Obrotro\\Install", RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    parentKey.DeleteSubKeyTree("TelemetryService", false);
                }
            }
            catch (System.Exception ex)
            {
                session.Log("Exception RemoveTelemetryRegistry for Install: {0}", ex.Message);
            }

            try
            {
                using (RegistryKey parentKey = localKey.OpenSubKey("Software\\Obrotro", RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    parentKey.DeleteSubKeyTree("Telemetry", false);
                }
            }
            catch (System.Exception ex)
            {
                session.Log("Exception RemoveTelemetryRegistry for Telemetry: {0}", ex.Message);
            }
            try
            {
                using (RegistryKey obrotroKey = localKey.OpenSubKey("Software\\Obrotro", RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // Unlike DeleteSubKeyTree, DeleteSubKey throws if VdaCEIP has subkeys of its
                    // own, and that exception is logged.
                    obrotroKey.DeleteSubKey("VdaCEIP", false);
                }
            }
            catch(System.Exception ex)
            {
                session.Log("Exception RemoveTelemetryRegistry for VdaCEIP: {0}", ex.Message);
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// For RI, delete the registry value under targetKey if it doesn't exist or is empty.
        /// targetKey: Software/Obrotro/Telemetry/Install
        /// value: Obrotro Desktop Delivery Controller or Obrotro Virtual Desktop Agent or Obrotro Receiver StoreFront
        /// </summary>
        /// <param name="baseKey">Registry.LocalMachine</param>
        /// <param name="targetKey">Software/Obrotro/Telemetry/Install</param>
        /// <param name="value">Obrotro Desktop Delivery Controller or Obrotro Virtual Desktop Agent or Obrotro Receiver StoreFront</param>
        private static void RemoveVoidRegistryValue(RegistryKey baseKey, string targetKey, string value)
        {
            // The key is opened writable because DeleteValue needs write access. A missing key
            // gives null, and then nothing is done.
            using (RegistryKey targetRegistryKey = baseKey.OpenSubKey(targetKey, true))
            {
                if (null != targetRegistryKey)
                {
                    object targetValue = targetRegistryKey.GetValue(value);
                    // GetValue returns null for an absent value. A value whose string form is
                    // empty, such as an empty REG_SZ, is deleted as well.
                    if (null == targetValue || string.IsNullOrEmpty(targetValue.ToString()))
                    {
                        targetRegistryKey.DeleteValue(value, false);
                    }
                }
            }
        }

        /// <summary>
        /// Write the current UTC time as the installation time under the telemetry CEIP key.
        /// </summary>
        [CustomAction]
        public static ActionResult LogInstallationTime(Session session)
        {
            try
            {
                // The 64-bit view on 64-bit Windows makes the write reach the native key rather
                // than the WOW64-redirected one. If the Ceip key is absent, nothing is created or
                // written.
                RegistryKey localKey = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) : Registry.LocalMachine;
                RegistryKey subKey = localKey.OpenSubKey("Software\\Obrotro\\Telemetry\\Ceip", true);
                if (null != subKey)
                {
                    // The "s" pattern gives yyyy-MM-ddTHH:mm:ss with no offset. Appending Z marks
                    // the UTC value as ISO 8601 UTC.
                    subKey.SetValue("InstallationTime", DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) + "Z");
                    subKey.Close();
                }
                localKey.Close();
            }
            catch (System.Exception ex)
            {
                session.Log("LogInstallationTime: {0}", ex.Message);
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// For RI, delete the registry values under targetKey if they don't exist or are empty.
        /// targetKey: Software/Obrotro/Telemetry/Install
        /// values: Obrotro Receiver StoreFront, Obrotro Desktop Delivery Controller, Obrotro Virtual Desktop Agent
        /// </summary>
        [CustomAction]
        public static ActionResult RemoveVoidInstallRefCount(Session session)
        {
            // will use HKEY_LOCAL_MACHINE as the top key
            string targetKey = "Software\\Obrotro\\Telemetry\\Install";
            // It will remove those supported areas.
            string[] supportedNoList = new string[] { "Obrotro Receiver StoreFront", "Obrotro Desktop Delivery Controller", "Obrotro Virtual Desktop Agent" };

            RegistryKey localKey = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64) : Registry.LocalMachine;
            // Each name is tried in its own try, so a failure on one value is logged and the
            // remaining names are still processed.
            foreach (string value in supportedNoList)
            {
                try
                {
                    RemoveVoidRegistryValue(localKey, targetKey, value);
                }
                catch (System.Exception e)
                {
                    session.Log("RemoveVoidRegistryValue: {0}", e.Message);
                }
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Yields one entry, the local machine's group bound through the WinNT provider, with
        /// ",group" restricting the binding to a group object. The SID lookup runs lazily, only
        /// once a caller starts enumerating.
        /// </summary>
        private static IEnumerable<DirectoryEntry> GetGroupEntries()
        {
            // built in group name from SID
            yield return new DirectoryEntry("WinNT://./" + GetGroupNameForWellKnownSid(WellKnownSidType.BuiltinPerformanceLoggingUsersSid) + ",group");
        }

        private static string GetGroupNameForWellKnownSid(WellKnownSidType sid)
        {
            // well known SID string
            string memberOfGroup1 = new SecurityIdentifier(sid, null).Translate(typeof(NTAccount)).ToString();
            // Translate returns a name in Domain\Name form, so for example BUILTIN\X becomes X. If
            // there is no backslash, LastIndexOf gives -1, the start index is 0 and the whole
            // string is kept.
            return memberOfGroup1.Substring(memberOfGroup1.LastIndexOf('\\') + 1);
        }

        /// <summary>
        /// Logs diagnostics in order: matching services, then domain reachability, then the
        /// executable's file version. LogOsStatus can block for up to 31 seconds.
        /// </summary>
        [CustomAction]
        public static ActionResult DetectOsStatus(Session session)
        {
            LogServicesStatus(session);
            LogOsStatus(session);
            LogTelemetryVersion(session);
            return ActionResult.Success;
        }

        private static void LogServicesStatus(Session session)
        {
            try
            {
                ServiceController[] services = System.ServiceProcess.ServiceController.GetServices();
                foreach (ServiceController service in services)
                {
                    // IndexOf is a case-sensitive substring match, so any service whose name
                    // contains either string is logged, under its display name.
                    if (service.ServiceName.IndexOf("ObrotroTelemetryService") >= 0
                        || service.ServiceName.IndexOf("ObrotroVDACeipService") >= 0)
                    {
                        session.Log("ServiceName: {0}\t\tServiceStatus: {1}\n", service.DisplayName, service.Status);
                    }
                }
            }
            catch(System.Exception e)
            {
                session.Log("Get services failed - Exception: {0}", e.Message);
            }
        }

        /// <summary>
        /// Domain.GetComputerDomain serves as a readiness probe and throws when no computer domain
        /// can be obtained. Waits double each time: 2^i gives 1, 2, 4, 8 and 16 seconds. If all
        /// five attempts fail, 31 seconds pass and the loop ends with no final message.
        /// </summary>
        private static void LogOsStatus(Session session)
        {
            // retry up to 5 times with increasing waits
            int maxRetries = 5;
            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    Domain.GetComputerDomain();
                    session.Log("The machine is initialized successfully, will install telemetry.");
                    break;
                }
                catch
                {
                    int waitSeconds = (int)Math.Pow(2, i);
                    session.Log("The machine is not ready, waiting {0} seconds to verifying again.", waitSeconds);
                    Thread.Sleep(waitSeconds * 1000);
                }
            }
        }

        private static void LogTelemetryVersion(Session session)
        {
            string fileName = Environment.ExpandEnvironmentVariables(@"%programfiles%\Obrotro\Telemetry Service\TelemetryService.exe");
            bool telemtryServiceInstalled = File.Exists(fileName);
            if (telemtryServiceInstalled)
            {
                // This logs the FileVersion field of the file's version resource. If the file is
                // absent, only the not-installed message is written.
                string productVersion = FileVersionInfo.GetVersionInfo(fileName).FileVersion;
                session.Log("Telemetry version is: {0}.", productVersion);
            }
            else
            {
                session.Log("Telemetry not installed yet.");
            }
        }
    }
}
