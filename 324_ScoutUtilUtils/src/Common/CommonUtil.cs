/*
 * Static helpers for the local machine and the UI. They build the machine's fully qualified name
 * and compare other names with it, case-insensitively. They also read WMI and the service registry
 * key, start auto-start services, adjust folder access rules, validate names and paths, hash text,
 * size folders and walk the WPF visual tree. Methods that touch WMI, services, the registry,
 * access rules or the visual tree catch their own exceptions and log them through Logging. They
 * then return a neutral value such as an empty string, false or null. The path, hashing and sizing
 * helpers do not catch.
 */
using ScoutUtil.Utils.HealthCheck;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace ScoutUtil.Utils.Common
{
    public static class CommonUtil
    {
        /// <summary>
        /// Appends "." plus the IP domain name to the host name unless the host already ends with
        /// it, ignoring case; e.g. host "pc1" in domain "example.local" gives "pc1.example.local",
        /// and an empty domain returns the bare host name.
        /// </summary>
        public static string getLocalMachineFQDN()
        {
            string ipProperties = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string host = Dns.GetHostName();
            if (!string.IsNullOrEmpty(ipProperties))
            {
                ipProperties = "." + ipProperties;
                if (!host.ToLower().EndsWith(ipProperties.ToLower()))
                {
                    host += ipProperties;
                }
            }
            return host;
        }

        public static string GetOSFriendlyName()
        {
            string result = string.Empty;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                // Takes the Caption of the first Win32_OperatingSystem result; any failure,
                // including an empty result, is logged and leaves the empty string.
                result = searcher.Get().OfType<ManagementObject>().FirstOrDefault<ManagementObject>()["Caption"].ToString();
            }
            catch (Exception ex)
            {
                Logging.Error("Failed to get OS version: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Compares against getLocalMachineFQDN, so a bare host name such as "pc1" does not match
        /// when the machine has a domain.
        /// </summary>
        public static bool isLocalMachine(string originalFQDN)
        {
            return originalFQDN != null && originalFQDN.ToLower().Equals(CommonUtil.getLocalMachineFQDN().ToLower());
        }

        public static bool isSameDiomainAsLocal(string originalFQDN)
        {
            // Drops everything up to and including the first dot, so "pc1.example.local" compares
            // "example.local"; a name with no dot gives IndexOf -1, and the whole name is
            // compared.
            return originalFQDN != null && originalFQDN.Substring(originalFQDN.IndexOf('.') + 1).ToLower().Equals(IPGlobalProperties.GetIPGlobalProperties().DomainName.ToLower());
        }

        public static void TryStartServiceLocal(string serviceName)
        {
            ServiceController service = null;
            try
            {
                service = new ServiceController(serviceName);
                // A service is started only when its registry start type is Automatic and it is
                // not already running; the short-circuit means Status is never read for a service
                // without that registry value.
                if (CommonUtil.IsServiceStartTypeAutoLocal(serviceName) && !service.Status.Equals(ServiceControllerStatus.Running))
                {
                    Logging.Debug(string.Concat(new object[]
                    {
                        "try to start service [",
                        serviceName,
                        "] current status:[",
                        service.Status,
                        "]"
                    }));
                    // Start returns without waiting for the service to reach Running.
                    service.Start();
                }
            }
            catch (Exception ex)
            {
                Logging.Debug("try to start service [" + serviceName + "] failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Check whether the serivice is in auto start type.
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <returns>if the service is in auto start type</returns>
        public static bool IsServiceStartTypeAutoLocal(string serviceName)
        {
            try
            {
                // Reads the Start value under the service's registry key, with Disabled as the
                // default when the value is missing; the boxed integer is unboxed to
                // ServiceStartMode, and any exception gives false.
                var startValue = Microsoft.Win32.Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + serviceName,
                    "Start",
                    ServiceStartMode.Disabled);
                return (ServiceStartMode)startValue == ServiceStartMode.Automatic;
            }
            catch
            {
                return false;
            }
        }


        public static bool ValidateUploadName(string name)
        {
            // Null, empty, or any character from Path.GetInvalidFileNameChars, such as a path
            // separator, makes the name invalid.
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public static bool ValidateCaseNumber(string caseNumber)
        {
            bool result = false;
            try
            {
                // Null or empty counts as valid; otherwise at most 16 characters, so a
                // 17-character value returns false.
                if (string.IsNullOrEmpty(caseNumber) || caseNumber.Length <= 16)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static string[] SplitPath(string path)
        {
            List<string> list = new List<string>();
            do
            {
                string fileName = Path.GetFileName(path);
                string directoryName = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(fileName))
                {
                    list.Add(fileName);
                }
                path = directoryName;
            }
            while (!string.IsNullOrEmpty(path));
            return list.ToArray();
        }

        public static void AddFullControlForCurrentUser(string folderPath)
        {
            try
            {
                string name = WindowsIdentity.GetCurrent().Name;
                DirectorySecurity accessControl = Directory.GetAccessControl(folderPath);
                // Only explicit rules are read, not inherited ones, so a user whose full control
                // comes only from inheritance still gets an explicit rule added.
                foreach (object obj in accessControl.GetAccessRules(true, false, typeof(NTAccount)))
                {
                    FileSystemAccessRule fileSystemAccessRule = (FileSystemAccessRule)obj;
                    if (string.Compare(fileSystemAccessRule.IdentityReference.Value, name, true) == 0 && fileSystemAccessRule.FileSystemRights.HasFlag(FileSystemRights.FullControl))
                    {
                        Logging.Debug("Current user has full control access to folder " + folderPath);
                        return;
                    }
                }
                // The new allow rule is inherited by child files and subfolders, and
                // SetAccessControl then writes the whole modified security descriptor back to the
                // folder.
                accessControl.AddAccessRule(new FileSystemAccessRule(name, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                Directory.SetAccessControl(folderPath, accessControl);
                Logging.Debug("Add full access to [" + folderPath + "] for current user.");
            }
            catch (Exception ex)
            {
                Logging.Debug("Try to add full access to [" + folderPath + "] for current user failed:" + ex.Message);
            }
        }

        public static string GetMachineUUID()
        {
            string result = "00000000-0000-0000-0000-000000000000";
            // Takes the first UUID that WMI returns on the local machine, and keeps the literal
            // default when the query yields nothing or fails.
            string[] wmiObjectProperties = GetWmiObjectProperties<string>("localhost", "uuid", "SELECT UUID FROM Win32_ComputerSystemProduct");
            if (wmiObjectProperties != null && wmiObjectProperties.Length != 0)
            {
                result = wmiObjectProperties[0];
            }
            return result;
        }

        public static T[] GetWmiObjectProperties<T>(string host, string name, string query)
        {
            List<T> list = new List<T>();
            try
            {
                // Connects to the root\CIMV2 namespace of the given host with no connection
                // options.
                ManagementScope scope = new ManagementScope(string.Format("\\\\{0}\\root\\CIMV2", host), null);
                scope.Connect();
                ObjectQuery query2 = new ObjectQuery(query);
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(scope, query2);
                foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
                {
                    // Each object's named property is cast to T, so a mismatched T throws, which
                    // ends the loop and is logged.
                    list.Add((T)((object)managementBaseObject[name]));
                }
            }
            catch (Exception ex)
            {
                Logging.Error("GetWmiObjectProperties failed: " + ex.Message);
            }
            // Returns null rather than an empty array when nothing was collected; values gathered
            // before a failure are still returned.
            return list.Any<T>() ? list.ToArray() : null;
        }

        public static string DebugGAEvent(IDictionary<string, string> dic)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (dic == null)
            {
                return "";
            }
            foreach (KeyValuePair<string, string> keyValuePair in dic)
            {
                // Writes key=value pairs in enumeration order, each followed by "&", so {a:1, b:2}
                // gives "a=1&b=2&" with a trailing ampersand.
                stringBuilder.AppendFormat("{0}={1}&", keyValuePair.Key, keyValuePair.Value);
            }
            return stringBuilder.ToString();
        }

        public static ulong CalculateDirSize(DirectoryInfo d)
        {
            // Sums file lengths in bytes recursively through every subfolder; access errors are
            // not caught and reach the caller.
            ulong num = 0UL;
            foreach (FileInfo fileInfo in d.GetFiles())
            {
                num += (ulong)fileInfo.Length;
            }
            foreach (DirectoryInfo d2 in d.GetDirectories())
            {
                num += CommonUtil.CalculateDirSize(d2);
            }
            return num;
        }

        public static bool CheckPathLimitation(string filePath)
        {
            // Requires "//" or a backslash somewhere in the path and at most 260 characters; e.g.
            // a bare "log.txt" returns false.
            return (filePath.Contains("//") || filePath.Contains("\\")) && filePath.Length <= 260;
        }
        public static string Sha256Hash(string clearText)
        {
            SHA256CryptoServiceProvider sha256Csp = new SHA256CryptoServiceProvider();
            string result = string.Empty;
            // Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving a
            // 64-character string that is also logged at Debug level.
            byte[] array = sha256Csp.ComputeHash(Encoding.UTF8.GetBytes(clearText));
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < array.Length; i++)
            {
                stringBuilder.Append(array[i].ToString("x2"));
            }
            result = stringBuilder.ToString();
            Logging.Debug(string.Format("Get local file sha256: {0}", result));
            return result;
        }

        /// <summary>
        /// Search for specified child element
        /// </summary>
        /// <typeparam name="T">specified type</typeparam>
        /// <param name="parent">parent element</param>
        /// <param name="lstT">result of child element list</param>
        public static void FindVisualChild<T>(DependencyObject parent, ref List<T> lstT) where T: DependencyObject {
            try
            {
                if (parent != null)
                {
                    T tChild = null;
                    int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                    // Walks depth first: each direct child that is a T is added before its own
                    // subtree is searched, so results follow visual tree order; the parent itself
                    // is never added, and lstT must already exist.
                    for (int i = 0; i < childrenCount; i++)
                    {
                        Visual childrenVisual = (Visual)VisualTreeHelper.GetChild(parent, i);
                        tChild = childrenVisual as T;
                        if (tChild != null)
                        {
                            lstT.Add(tChild);
                        }
                        FindVisualChild<T>(childrenVisual, ref lstT);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the walk at this level only, and entries already added stay in
                // lstT.
                Logging.Error("FindVisualChild failed: " + ex.Message);
            }
        }
    }
}
