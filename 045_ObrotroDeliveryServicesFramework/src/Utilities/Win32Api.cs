/*
 * Wraps native Windows calls, mainly the Restart Manager API from rstrtmgr.dll, to find which
 * running processes hold given files or folders. GetLockingProcesses expands folders into all the
 * files beneath them and passes the list to GetProcessesLockingFiles. That method opens a Restart
 * Manager session, registers the files and asks for the affected processes. When the first buffer
 * is too small it asks again with a larger one, then maps the returned process ids to Process
 * objects. The session is always ended in a finally block once it has been opened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.Win32.SafeHandles;
using File = System.IO.File;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>
    ///     This class contains all methods that require PInvoke calls to native DLLs.
    /// </summary>
    public class Win32Api
    {
        #region Public enums

        public enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        #endregion

        #region Internal structs

        /// <summary>
        /// Sequential layout keeps field order matching the native struct; the start time with the
        /// id identifies a process even if its id is later reused.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            /// <summary>
            /// ByValTStr with SizeConst inlines fixed-size Unicode character arrays; the +1 leaves
            /// room for the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            [MarshalAs(UnmanagedType.Bool)] public bool bRestartable;
        }

        #endregion

        #region Public methods

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        public static extern int RmRegisterResources(uint pSessionHandle, uint nFiles,
            string[] rgsFilenames, uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices,
            string[] rgsServiceNames);

        #endregion

        #region Private methods

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded,
            ref uint pnProcInfo, [In] [Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// The FileAccess, FileShare and FileMode enums are marshalled as 32-bit unsigned values
        /// and passed straight to the native call.
        /// </summary>
        [DllImport("kernel32.dll",
            EntryPoint = "CreateFile",
            CharSet = CharSet.Auto, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern SafeFileHandle CreateFile(string filename,
            [MarshalAs(UnmanagedType.U4)] System.IO.FileAccess fileaccess,
            [MarshalAs(UnmanagedType.U4)] System.IO.FileShare fileshare,
            int securityattributes,
            [MarshalAs(UnmanagedType.U4)] System.IO.FileMode creationdisposition,
            uint flags,
            IntPtr template);

        private const int RmRebootReasonNone = 0;
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;
        private const int ERROR_MORE_DATA = 234;

        #endregion

        /// <summary>
        ///     Gets a list of all the processes preventing use of the files
        ///     using the RestartManager (works on vista and above)
        /// </summary>
        /// <param name="files"> </param>
        /// <returns> </returns>
        public static List<Process> GetProcessesLockingFiles(params string[] files)
        {
            uint handle = 0;
            Trace.WriteLine(string.Format("[Win32Api::GetProcessesLockingFiles] {0} file passed", files.Length));

            // An empty input returns an empty list without opening a session.
            if(0 == files.Length)
            {
                // nothing to do
                return new List<Process>();
            }

            try
            {
                // A fresh GUID is used as the session key so each call gets its own session.
                int res = RmStartSession(out handle, 0, Guid.NewGuid().ToString());

                if (res != 0)
                {
                    throw new Exception(string.Format("[Win32Api::GetProcessesLockingFiles] Unable to start new RmStartSession. Error Code: {0}", res));
                }

                uint pnProcInfoNeeded;
                uint pnProcInfo = 0;
                uint res2 = 0;
                // Duplicate paths are removed using default, case-sensitive string comparison.
                string[] resources = files.Distinct().ToArray();

                if ((res = RmRegisterResources(handle, (uint) resources.Length, resources, 0, null, 0, null)) != 0)
                {
                    throw new Exception(string.Format("[Win32Api::GetProcessesLockingFiles] Could not register resources. Error Code: {0}", res));
                }

                var processes = new List<Process>();
                // The first query uses a 20-entry buffer; pnProcInfo is in-out, giving the buffer
                // size on input and the number of filled entries on return.
                pnProcInfo = 20;
                var processInfo = new RM_PROCESS_INFO[pnProcInfo];

                res = RmGetList(handle, out pnProcInfoNeeded,
                    ref pnProcInfo, processInfo, ref res2);

                if (0 == res)
                {
                    // Only the first pnProcInfo entries are valid. Processes that have exited
                    // since the query come back null from FindProcessById and are dropped.
                    processes.AddRange(processInfo.Take((int)pnProcInfo).Select(FindProcessById).WhereNotNull());
                }
                else if (res == ERROR_MORE_DATA)
                {
                    processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                    pnProcInfo = pnProcInfoNeeded;

                    res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref res2);

                    if (0 != res)
                    {
                        // Any failure on the second query throws, including a list that grew again
                        // between the two calls.
                        throw new Exception("GetLockingProcesses, cannot get processes.");
                    }

                    processes.AddRange(processInfo.Take((int) pnProcInfo).Select(FindProcessById).WhereNotNull());
                }
                else
                {
                    throw new Exception(string.Format("GetLockingProcesses, failed to get size of result. Error Code: {0}", res));
                }

                return processes;
            }
            finally
            {
                // Handle 0 means the session was never opened, so RmEndSession runs only after a
                // successful RmStartSession.
                if (0 != handle)
                {
                    RmEndSession(handle);
                }
            }
        }

        /// <summary>
        ///     Gets a list of all the processes preventing use of the specified paths
        /// </summary>
        /// <param name="paths"> </param>
        /// <returns> </returns>
        public static List<Process> GetLockingProcesses(params string[] paths)
        {
            Trace.WriteLine(string.Format("GetLockingProcesses: Paths = {0}", paths.ToArrayString(",")));
            var files = new List<string>();
            
            foreach (string path in paths)
            {
                // Existing files are taken as given; paths that are neither a file nor a folder
                // are silently skipped.
                if (File.Exists(path))
                {
                    files.Add(path);
                }
                else if (System.IO.Directory.Exists(path))
                {
                    var directoryInfo = new System.IO.DirectoryInfo(path);
                    // A folder contributes every file in it and in all its subfolders, by full
                    // path.
                    files.AddRange(directoryInfo.GetFiles("*.*", System.IO.SearchOption.AllDirectories).Select(file => file.FullName));
                }
            }

            return GetProcessesLockingFiles(files.ToArray());
        }

        private static Process FindProcessById(RM_PROCESS_INFO processInfo)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process with that id is running;
                // the null result lets the caller drop it.
                return Process.GetProcessById(processInfo.Process.dwProcessId);
            }
            catch (ArgumentException)
            {
                // ignore proecss exists failures. Has been observed.
                return null;
            }
        }
    }
}
