using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>Class that provides wrappers around native win32 functions.</summary>
    public static class Native
    {

        //native method constants

        /// <summary>The specified service already exists in this database.</summary>
        public const int ERROR_DUPLICATE_SERVICE_NAME = 1078;
        /// <summary>
        /// Info levels for ChangeServiceConfig2; each level must be paired with the overload whose
        /// last argument has the matching layout (description, SID info or failure actions).
        /// </summary>
        public const int SERVICE_CONFIG_DESCRIPTION = 1;
        public const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        public const int SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;
        public const int SERVICE_CONFIG_FAILURE_ACTIONS_FLAG = 4;
        public const int SERVICE_CONFIG_SERVICE_SID_INFO = 5;
        public const int SERVICE_CONFIG_REQUIRED_PRIVILEGES_INFO = 6;
        public const int SERVICE_CONFIG_PRESHUTDOWN_INFO = 7;
        public const int SERVICE_CONFIG_TRIGGER_INFO = 8;
        public const int SERVICE_CONFIG_PREFERRED_NODE = 9;

        /// <summary>
        /// Passed for service type, start type and error control in ChangeServiceConfig so that
        /// those settings keep their current values and only the other arguments take effect.
        /// </summary>
        const uint SERVICE_NO_CHANGE = 0xffffffff;
        const uint SERVICE_QUERY_CONFIG = 0x00000001;
        const uint SERVICE_CHANGE_CONFIG = 0x00000002;
        const uint SERVICE_QUERY_STATUS = 0x00000004;
        const uint SERVICE_ENUMERATE_DEPENDENTS = 0x00000008;
        const uint SERVICE_START = 0x00000010;
        const uint SERVICE_STOP = 0x00000020;
        const uint SERVICE_PAUSE_CONTINUE = 0x00000040;
        const uint SERVICE_INTERROGATE = 0x00000080;
        const uint SERVICE_USER_DEFINED_CONTROL = 0x00000100;
        const uint STANDARD_RIGHTS_REQUIRED = 0xF0000;
        /// <summary>
        /// Combined value is 0xF01FF: the 0xF0000 standard rights plus every service-specific right
        /// from 0x1 to 0x100. Used both to create services and to open them for recovery changes.
        /// </summary>
        const uint SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED |
                                     SERVICE_QUERY_CONFIG |
                                     SERVICE_CHANGE_CONFIG |
                                     SERVICE_QUERY_STATUS |
                                     SERVICE_ENUMERATE_DEPENDENTS |
                                     SERVICE_START |
                                     SERVICE_STOP |
                                     SERVICE_PAUSE_CONTINUE |
                                     SERVICE_INTERROGATE |
                                     SERVICE_USER_DEFINED_CONTROL);

        /// <summary>
        /// Per-service SID types for SERVICE_CONFIG_SERVICE_SID_INFO. Install always uses the
        /// unrestricted type.
        /// </summary>
        public const int SERVICE_SID_TYPE_NONE = 0;
        public const int SERVICE_SID_TYPE_UNRESTRICTED = 1;
        public const int SERVICE_SID_TYPE_RESTRICTED = 3;

        /// <summary>
        /// 983103 is 0xF003F, full access to the service control manager. Every method here opens
        /// the manager with it, so the caller needs administrative rights.
        /// </summary>
        public const int SC_MANAGER_ALL_ACCESS = 983103;
        public const int SERVICE_WIN32_OWN_PROCESS = 16;
        public const int SERVICE_WIN32_SHARE_PROCESS = 32;
        /// <summary>
        /// Install creates every service with this start type, so a newly installed service never
        /// starts until its start type is changed elsewhere.
        /// </summary>
        public const int SERVICE_DISABLED = 0x00000004;
        public const int SERVICE_ERROR_NORMAL = 0x00000001;
        /// <summary>
        /// The only right RemoveService asks for. DeleteService needs no other right.
        /// </summary>
        public const int DELETE = 0x00010000;

        /// <summary>
        /// Establishes a connection to the service control manager on the specified computer and opens the specified service control manager database.
        /// </summary>
        /// <param name="machineName">The machine to open the service control manager on</param>
        /// <param name="databaseName">The database to open</param>
        /// <param name="accessControl">Set to 983103 to return a handle to the service control manager with all access permissions</param>
        /// <returns>If the function succeeds, the return value is a handle to the specified service control manager database.  If the function fails, the return value is NULL</returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, int accessControl);

        /// <summary>
        /// Access priviliges for the service.
        /// </summary>
        /// <summary>
        ///  SERVICE_ALL_ACCESS (0xF01FF)
        ///  Includes STANDARD_RIGHTS_REQUIRED in addition to all access rights in this table.
        ///  SERVICE_CHANGE_CONFIG (0x0002)
        ///  Required to call the ChangeServiceConfig or ChangeServiceConfig2 function to change the service configuration. Because this grants the caller the right to change the executable file that the system runs, it should be granted only to administrators.
        ///  SERVICE_ENUMERATE_DEPENDENTS (0x0008)
        ///  Required to call the EnumDependentServices function to enumerate all the services dependent on the service.
        ///  SERVICE_INTERROGATE (0x0080)
        ///  Required to call the ControlService function to ask the service to report its status immediately.
        ///  SERVICE_PAUSE_CONTINUE (0x0040)
        ///  Required to call the ControlService function to pause or continue the service.
        ///  SERVICE_QUERY_CONFIG (0x0001)
        ///  Required to call the QueryServiceConfig and QueryServiceConfig2 functions to query the service configuration.
        ///  SERVICE_QUERY_STATUS (0x0004)
        ///  Required to call the QueryServiceStatusEx function to ask the service control manager about the status of the service.
        ///  SERVICE_START (0x0010)
        ///  Required to call the StartService function to start the service.
        ///  SERVICE_STOP (0x0020)
        ///  Required to call the ControlService function to stop the service.
        ///  SERVICE_USER_DEFINED_CONTROL (0x0100)
        ///  Required to call the ControlService function to specify a user-defined control code.
        /// /// </summary>

        /// <summary>
        /// Creates a service object and adds it to the specified service control manager database.
        /// </summary>
        /// <param name="serviceManagerPtr">A Pointer to the service control manager open via the OpenSCManager function</param>
        /// <param name="lpSvcName">The service name</param>
        /// <param name="lpDisplayName">The friendly service name shown in Windows settings user interface, for example the Control Panel Services Applet</param>
        /// <param name="dwDesiredAccess">Required access to the service instance, see code for Service Access Rights constant values</param>
        /// <param name="dwServiceType">The service type</param>
        /// <param name="dwStartType">Specifies when the service integration and how is is started</param>
        /// <param name="dwErrorControl">Specified the severity of service startup errors</param>
        /// <param name="lpPathName">The fully qualified path to the service binary file</param>
        /// <param name="lpLoadOrderGroup">Identification of groups of services for purposes of ordered startup</param>
        /// <param name="lpdwTagId">Tag value used for the startup process of groups of services. This value is always NULL as we do not define the order in which the services are started.</param>
        /// <param name="lpDependencies">A list of names of services and/or groups of services that must be running before the service can run. This value is always empty as there are no other services that the service depends on.</param>
        /// <param name="lpServiceStartName">The name of the account used by the service when logging on. By default it will use the LocalSystem account.</param>
        /// <param name="lpPassword">lpPassword</param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateService(IntPtr serviceManagerPtr, String lpSvcName, String lpDisplayName, uint dwDesiredAccess,
                                                  int dwServiceType, int dwStartType, int dwErrorControl, String lpPathName,
                                                  String lpLoadOrderGroup, IntPtr lpdwTagId, String lpDependencies, String lpServiceStartName,
                                                  String lpPassword);
        /// <summary>
        /// Closes a service control manager or a service handle
        /// </summary>
        /// <param name="servicePtr">A handle to the service control manager or the service</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern void CloseServiceHandle(IntPtr servicePtr);

        /// <summary>
        /// Opens an existing service.
        /// </summary>
        /// <param name="serviceManagerPtr">A handle to the service control manager on which the service exists</param>
        /// <param name="serviceName">The name of the service to open</param>
        /// <param name="accessControl">The server access required, see CreateService for possible values</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenService(IntPtr serviceManagerPtr, String serviceName, uint accessControl);

        /// <summary>
        /// Marks the specified service for deletion from the service control manager's database.
        /// </summary>
        /// <param name="servicePtr">A handle the service as returned by the CreateService or OpenService functions, must have DELETE access</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool DeleteService(IntPtr servicePtr);

        /// <summary>
        /// Retrives the last error code for the calling thread.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int GetLastError();

        /// <summary>
        /// Changes the optional configuration parameters of a service.
        /// </summary>
        /// <param name="serviceHandle">A handle to the service. This handle is returned by the OpenService or CreateService function, and it must have the SERVICE_CHANGE_CONFIG access right</param>
        /// <param name="infoLevel">The configuration parameter to be changed.</param>
        /// <param name="serviceDescription">Configuration information in string of field</param>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean ChangeServiceConfig2(IntPtr serviceHandle, UInt32 infoLevel, ref SERVICE_DESCRIPTION serviceDescription);

        /// <summary>
        /// Changes the configuration  of a service.
        /// </summary>
        /// <param name="hService">A handle to the service. This handle is returned by the OpenService or CreateService function, and it must have the SERVICE_CHANGE_CONFIG access right</param>
        /// <param name="nServiceType">The type of service.</param>
        /// <param name="nStartType">When to start the service.</param>
        /// <param name="nErrorControl">The severity of the error</param>
        /// <param name="lpBinaryPathName">The fully qualified path to the service binary file</param>
        /// <param name="lpLoadOrderGroup">The LoadOrderGroup to the service as returned by the CreateService function. NULL indicates that the service is not a member of a load ordering group.</param>
        /// <param name="lpdwTagId">Returns a tag value that is unique in the group specified in the lpLoadOrderGroup parameter</param>
        /// <param name="lpDependencies">Array of null separated dependencey names, or null infothe array ends with 2 nulls. Null indicates that this service has no dependencies. These dependency names can identify services or service groups</param>
        /// <param name="lpServiceStartName">The name of the account used by the service when logging on. By default it will use the LocalSystem account.</param>
        /// <param name="lpPassword">The password to the account provided in lpServiceStartName</param>
        /// <param name="lpDisplayName">The friendly service name  shown in Windows user interface, for example the Control Panel Services Applet</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean ChangeServiceConfig(IntPtr hService, uint nServiceType, uint nStartType, 
                    uint nErrorControl, String lpBinaryPathName, String lpLoadOrderGroup, IntPtr lpdwTagId, 
                    [In] char[] lpDependencies, String lpServiceStartName, String lpPassword, String lpDisplayName);

        /// <summary>
        /// Changes the optional configuration parameters of a service.
        /// </summary>
        /// <param name="serviceHandle">A handle to the service. This handle is returned by the OpenService or CreateService function, and it must have the SERVICE_CHANGE_CONFIG access right</param>
        /// <param name="infoLevel">The configuration parameter to be changed</param>
        /// <param name="serviceSidLevel">The service SID information</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean ChangeServiceConfig2(IntPtr serviceHandle, UInt32 infoLevel, ref SERVICE_SID_INFO serviceSidLevel);

        /// <summary>
        /// Changes the optional configuration parameters of a service.
        /// </summary>
        /// <param name="serviceHandle">A handle to the service. This handle is returned by the OpenService or CreateService function, and it must have the SERVICE_CHANGE_CONFIG access right</param>
        /// <param name="infoLevel">The configuration parameter to be changed</param>
        /// <param name="serviceFailureActions">Configuration information in string of field</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean ChangeServiceConfig2(IntPtr serviceHandle, UInt32 infoLevel, IntPtr serviceFailureActions);

        /// <summary>
        /// Gives the service an unrestricted per-service SID.
        /// </summary>
        /// <param name="servicePtr">A handle to the service</param>
        private static void EnablePerServiceSid(IntPtr servicePtr)
        {
            //create a new service Sid info structure set up with the right values
            SERVICE_SID_INFO serviceSidInfo = new SERVICE_SID_INFO { dwServiceSidType = SERVICE_SID_TYPE_UNRESTRICTED };
            // Trace if there was an error
            Trace.WriteLine(ChangeServiceConfig2(servicePtr, SERVICE_CONFIG_SERVICE_SID_INFO, ref serviceSidInfo) ? String.Format("InstallServiceStep: Service Sid Info was set to: {0}", serviceSidInfo.dwServiceSidType) : "InstallServiceStep: Service Sid info was NOT set.");

        }

        /// <summary>
        /// Sets the description of the service so that it is displayed in the appropriate manner to the user.
        /// </summary>
        /// <param name="servicePtr">A handle to the service</param>
        /// <param name="description">The description for the service</param>
        private static void SetServiceDesription(IntPtr servicePtr, string description)
        {
            // The native description must be a UTF-16 string in unmanaged memory. The buffer only
            // has to outlive the ChangeServiceConfig2 call, so it is freed in the finally block.
            var descriptionPtr = Marshal.StringToHGlobalUni(description);
            try
            {
                //create a new recovery description structure set up with the right values
                var serviceDescriptor = new SERVICE_DESCRIPTION { description = descriptionPtr };

                // A failure here is only traced. It never reaches the caller, so Install still
                // reports success without a description.
                Trace.WriteLine(ChangeServiceConfig2(servicePtr, SERVICE_CONFIG_DESCRIPTION, ref serviceDescriptor) ? String.Format("SetServiceDescription: Service description was set to: {0}", description) : "SetServiceDescription: Service description was NOT set.");
            }
            finally
            {
                // Guards the free in case the allocation never produced a pointer.
                if (descriptionPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(descriptionPtr);
                }
            }
        }

        /// <summary>
        /// Sets the default recovery options for the service.
        /// </summary>
        /// <param name="servicePtr">A handle to the service</param>
        /// <param name="actions">The actions to call N.B. this is truncated to just 2 actions</param>
        /// <returns>True if it's set successfully</returns>
        private static bool SetRecoveryOptions(IntPtr servicePtr, SC_ACTION[] actions)
        {
            // Both pointers start as zero so the finally block can tell which allocations happened
            // and free only those.
            IntPtr dwActionPtr = IntPtr.Zero;
            IntPtr recoveryOptionsPtr = IntPtr.Zero;
            try
            {
                // Holds the marshalled SERVICE_FAILURE_ACTIONS, which the IntPtr overload of
                // ChangeServiceConfig2 reads directly.
                recoveryOptionsPtr = Marshal.AllocHGlobal(SERVICE_FAILURE_ACTIONS.Size);
                if (recoveryOptionsPtr == IntPtr.Zero)
                {
                    Trace.WriteLine(String.Format("Error allocating memory, so unable to set the recovery options for service. Error provided was: 0x{0:X}", Marshal.GetLastWin32Error()));
                    return false;
                }
                // Returns zero for a null or empty array. Otherwise it returns a block that the
                // finally block below must free.
                dwActionPtr = MarshalServiceControlActions(actions);

                // Only the first two entries of the array are described to the service control
                // manager. The reset period is 86,400 seconds, so the failure count drops back to
                // zero after one day without failures.
                var serviceFailureActions = new SERVICE_FAILURE_ACTIONS
                    {
                        cActions = 2,
                        dwResetPeriod = (uint) 1.Days().TotalSeconds, //1 day
                        lpCommand = null,
                        lpRebootMsg = null,
                        lpsaActions = dwActionPtr
                    };
                
                // fDeleteOld is false because the block was just allocated and holds no earlier
                // structure to release. Both string fields are null, so no extra native strings
                // are allocated that would need freeing.
                Marshal.StructureToPtr(serviceFailureActions, recoveryOptionsPtr, false);

                // The service control manager copies the failure actions during this call, so both
                // blocks can be freed straight afterwards.
                if (!ChangeServiceConfig2(servicePtr, SERVICE_CONFIG_FAILURE_ACTIONS, recoveryOptionsPtr))
                {
                    // The error code is read right after the failing call. Any other native call
                    // in between could overwrite it.
                    Trace.WriteLine(String.Format("Error setting the recovery options for service. Error provided was: 0x{0:X}", Marshal.GetLastWin32Error()));
                    return false;
                }
                return true;
            }
            finally
            {
                // Runs on every exit path, including the early return after a failed allocation,
                // where the actions block is still zero.
                if (recoveryOptionsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(recoveryOptionsPtr);
                }
                if (dwActionPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(dwActionPtr);
                }
            }
        }
        
        /// <summary>
        /// Marshals the given list of SC actions (SC_ACTION) into a format that the SCM understands.
        /// </summary>
        /// <param name="actions">The service control actions to marshal</param>
        /// <returns>An IntPtr to a allocated block of Global memory which will need freeing, or IntPtr.Zero if there are no actions</returns>
        private static IntPtr MarshalServiceControlActions(SC_ACTION[] actions)
        {
            // A null or empty array yields IntPtr.Zero, which the caller places in lpsaActions as
            // a null action list.
            if (actions == null || actions.Length == 0)
                return IntPtr.Zero;

            //we allocate the amount of space needed to an array of SC_ACTION's and then populate each object in turn
            var dwActionPtr = Marshal.AllocHGlobal(SC_ACTION.Size * actions.Length);
            // Allocation failure here throws, unlike the traced false returns elsewhere. The
            // exception passes through SetRecoveryOptions and on to Install or
            // SetServiceRecoveryOptions.
            if(dwActionPtr == IntPtr.Zero)
            {
                throw new Exception(String.Format("Unable to allocate memory for service action, error was: 0x{0:X}", Marshal.GetLastWin32Error()));
            }

            // A separate cursor walks the block so that the original start address can still be
            // returned and freed later.
            var dwActionPtrIter = dwActionPtr;
            foreach (var action in actions) //marshal each action into the block and then move onto the next one
            {
                // The structures are written back to back to form a native SC_ACTION array, in the
                // same order as the managed array.
                Marshal.StructureToPtr(action, dwActionPtrIter, false);
                // Advances by one cached structure size, done in 64-bit arithmetic so it works in
                // both 32- and 64-bit processes. Two actions of 8 bytes land at offsets 0 and 8 in
                // a 16-byte block.
                dwActionPtrIter = (IntPtr)(dwActionPtrIter.ToInt64() + SC_ACTION.Size);
            }
            return dwActionPtr;
        }

        /// <summary>
        /// Default recovery actions: restart after the first failure, take no action after further failures.
        /// </summary>
        public static readonly SC_ACTION[] DefaultRecoveryActions = new[]
        {
            new SC_ACTION {Type = SC_ACTION_TYPE.SC_ACTION_RESTART, Delay = (uint) 1.Minutes().TotalMilliseconds},
            new SC_ACTION
            {
                Type = SC_ACTION_TYPE.SC_ACTION_NONE, //signal these are unused the SCM will complain if it the first is none
                Delay = (uint) 1.Minutes().TotalMilliseconds
            },
        };
        
        /// <summary>
        /// Mirrors the native structure, whose single field is a pointer to a UTF-16 string. The
        /// caller allocates and frees that string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SERVICE_DESCRIPTION
        {
            public IntPtr description;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SERVICE_SID_INFO
        {
            /// <summary>
            /// Holds one of the SERVICE_SID_TYPE values above.
            /// </summary>
            public int dwServiceSidType;
        }

        #region Marshalling structs

        /// <summary>
        /// Stored as a 32-bit unsigned value so that it matches the native DWORD field in
        /// SC_ACTION.
        /// </summary>
        public enum SC_ACTION_TYPE : uint
        {
            SC_ACTION_NONE = 0,
            /// <summary>
            /// Restart the service after a fault.
            /// </summary>
            SC_ACTION_RESTART = 1,
            /// <summary>
            /// Reboot the computer after a fault.
            /// </summary>
            SC_ACTION_REBOOT = 2,
            /// <summary>
            /// Run a command (as defines in lpCommand field) after a fault has occurred.
            /// </summary>
            SC_ACTION_RUN_COMMAND = 3,

        }

/// <summary>
/// Contains structures used to query and administer services.
/// <see href="http://msdn.microsoft.com/en-us/library/aa378415(v=vs.85).aspx">SC_ACTION structure</see>
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct SC_ACTION
{
    /// <summary>
    /// Specifies the action that should be performed on service failure.
    /// These values are defined in the winsvc.h file.
    /// </summary>
    [MarshalAs(UnmanagedType.U4)]
    public SC_ACTION_TYPE Type;
    /// <summary>
    /// Time elapsed (ms) before the service performs the specified action.
    /// This member is ignored for the SC_ACTION_NONE action type.
    /// </summary>
    [MarshalAs(UnmanagedType.U4)]
    public UInt32 Delay;

    /// <summary>
    /// Cached size of the structure
    /// </summary>
    public static readonly int Size;

    /// <summary>
    /// Static constructor to initialise static final values
    /// </summary>
    static SC_ACTION()
    {
        // Computed once, because every marshalled action uses it for both allocation size and
        // stride.
        Size = Marshal.SizeOf(typeof(SC_ACTION));
    }
}

        /// <summary>
        /// Field order must match the native SERVICE_FAILURE_ACTIONS, because StructureToPtr writes
        /// the fields sequentially.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SERVICE_FAILURE_ACTIONS
        {
            /// <summary>
            /// The time after which to reset the failure count to zero
            /// A value of 0xFFFFFFFF indicates that the service sets the reset period to 86,400 seconds (1 day).
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public UInt32        dwResetPeriod;
            /// <summary>
            /// Both strings are always left null here, so they marshal as null pointers.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string        lpRebootMsg;        // message broadcast before rebooting.
            [MarshalAs(UnmanagedType.LPStr)]
            public string        lpCommand;  
            /// <summary>
            /// lpsaActions points to an array of SC_ACTION structures.
            /// SC_ACTION_TYPE Where each action has a type, and a delay in MS.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public UInt32        cActions;
            /// <summary>
            /// Points to the block from MarshalServiceControlActions and must stay valid until
            /// ChangeServiceConfig2 returns.
            /// </summary>
            public IntPtr       lpsaActions;

            /// <summary>
            /// Cached size of the structure
            /// </summary>
            public static readonly int Size;

            /// <summary>
            /// Static constructor to initialise static final values
            /// </summary>
            static SERVICE_FAILURE_ACTIONS()
            {
                // Used to size the unmanaged block passed to ChangeServiceConfig2.
                Size = Marshal.SizeOf(typeof(SERVICE_FAILURE_ACTIONS));
            }
        }

        #endregion






    /// <summary>
    /// Installs a Windows service.
    /// </summary>
    /// <param name="binaryPath"></param>
    /// <param name="serviceName">Name of service</param>
    /// <param name="displayName">Display name of service</param>
    /// <param name="description">The description of this service that appears in services applet</param>
    /// <param name="username">The username, if this is null the local system is used</param>
    /// <param name="password">The password for username, if this is null local system is used</param>
    /// <returns>true if service is successfully installed.</returns>
    public static bool Install(String binaryPath, String serviceName, String displayName, String description, String username, String password)
    {
        // Empty strings are rejected as well as null, with ArgumentNullException in both cases.
        if (String.IsNullOrEmpty(binaryPath))
            throw new ArgumentNullException(@"binaryPath");
        if (String.IsNullOrEmpty(serviceName))
            throw new ArgumentNullException(@"serviceName");
        
        // Both handles start as zero so the finally block closes only those that were actually
        // opened.
        IntPtr man = IntPtr.Zero, servicePtr = IntPtr.Zero;
        try
        {
            // Open the Service Control Manager
            man = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            // Without a manager handle nothing can be created, so the method reports failure
            // instead of throwing.
            if (man == IntPtr.Zero)
            {
                Trace.WriteLine(String.Format("Error connecting to Service Control Manager, so unable to create service {0}. Error provided was: 0x{1:X}", serviceName, Marshal.GetLastWin32Error()));
                return false;
            }

            // Install the service into SCM by calling CreateService
            servicePtr = CreateService(man, serviceName, displayName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS,
                                  SERVICE_DISABLED, SERVICE_ERROR_NORMAL, binaryPath, null, IntPtr.Zero, null, username, password);

            // Among other causes, this fails when the name is already in use
            // (ERROR_DUPLICATE_SERVICE_NAME); the code is only traced, not returned.
            if (servicePtr == IntPtr.Zero)
            {
                Trace.WriteLine(String.Format("Failed to install service: {0} Last Error was: 0x{1:X}", serviceName, GetLastError()));
                return false;
            }

            // From here on the service already exists. Failures in the SID, description and
            // recovery steps are only traced, and the method still returns true.
            EnablePerServiceSid(servicePtr);
            if (!String.IsNullOrEmpty(description))
            {
                SetServiceDesription(servicePtr, description);
            }
            else
            {
                Trace.WriteLine("Service Install: Service description was not supplied.");
            }

            // The recovery step can still throw if allocating the actions block fails. That
            // exception leaves a created service in place.
            if (SetRecoveryOptions(servicePtr, Native.DefaultRecoveryActions))
            {
                Trace.WriteLine(String.Format("Service Install: Default recovery options set for service: {0}.", serviceName));
            }
            else
            {
                Trace.WriteLine(String.Format("Service Install: Failed to set the default recovery options set for service: {0}.", serviceName));
            }
            return true;
        }
        finally
        {
            // The service handle is closed before the manager handle it was opened through.
            if (servicePtr != IntPtr.Zero)
            {
                CloseServiceHandle(servicePtr);
            }
            if (man != IntPtr.Zero)
            {
                CloseServiceHandle(man);
            }
        }
    }
        
    /// <summary>
    /// Marshals a character array of service dependency names
    /// </summary>
    /// <param name="dependencies">A collection of names</param>
    /// <returns>A character array representing the names of the service dependencies</returns>
        [System.ComponentModel.Localizable(false)]
    private static char[] GetDependencyCharArray(IEnumerable<string> dependencies)
    {
        // Null and empty inputs both produce a list with no names, which clears every dependency
        // of the service.
        if (dependencies == null)
        {
            return "\0\0".ToCharArray();
        }

        var names = dependencies.ToList();

        // Builds a double-null-terminated list. For example, {"A","B"} becomes "A\0B\0\0": each
        // name ends with a null and one more null ends the list.
        return (names.Any() 
            ? names.Aggregate(String.Empty, (current, dependency) => current + String.Format("{0}\0", dependency)) + "\0"
            : "\0\0").ToCharArray();
    }

    /// <summary>
    /// Sets the default recovery options for the service.
    /// </summary>
    /// <param name="serviceName">The service short name for which to set recovery options</param>
    /// <param name="actions">The actions to call N.B. this is truncated to just 2 actions</param>
    public static void SetServiceRecoveryOptions(String serviceName, SC_ACTION[] actions)
    {
        if (String.IsNullOrEmpty(serviceName))
            throw new ArgumentNullException(@"serviceName");
        // Both handles start as zero so the finally block closes only those that were actually
        // opened.
        IntPtr man = IntPtr.Zero, servicePtr = IntPtr.Zero;
        try
        {
            // Every failure in this method is only traced. The caller gets no return value and no
            // exception unless allocation throws inside SetRecoveryOptions.
            man = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (man == IntPtr.Zero)
            {
                Trace.WriteLine(String.Format("Error connecting to Service Control Manager, so unable to set the recovery options. Error provided was: 0x{0:X}", Marshal.GetLastWin32Error()));
                return;
            }
            // Opened with full access, although changing configuration is the only right the
            // recovery call needs.
            servicePtr = OpenService(man, serviceName, SERVICE_ALL_ACCESS);
            if (servicePtr == IntPtr.Zero)
            {
                Trace.WriteLine(String.Format("Error opening service {0} for modification, so unable to set the recovery options. Error provided was: 0x{1:X}", serviceName, Marshal.GetLastWin32Error()));
                return;
            }

            // Only the first two actions in the array are applied.
            SetRecoveryOptions(servicePtr, actions);
        }
        finally
        {
            if (servicePtr != IntPtr.Zero)
            {
                CloseServiceHandle(servicePtr);
            }
            if (man != IntPtr.Zero)
            {
                CloseServiceHandle(man);
            }
        }
    }
        
    /// <summary>
    /// Sets the list of service dependencies for a service.
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="dependencies"></param>
    public static bool SetServiceDependencies(String serviceName, IEnumerable<string> dependencies)
    {
        if (String.IsNullOrEmpty(serviceName))
            throw new ArgumentNullException(@"serviceName");
        // Both handles start as zero so the finally block closes only those that were actually
        // opened.
        IntPtr man = IntPtr.Zero, servicePtr = IntPtr.Zero;
        try
        {
            // Open the Service Control Manager
            man = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (man == IntPtr.Zero)
            {
                Trace.WriteLine(String.Format("Error connecting to Service Control Manager. Error provided was: 0x{0:X}", Marshal.GetLastWin32Error()));
                return false;
            }

            // Open the service for querying and changing its configuration
            servicePtr = OpenService(man, serviceName, SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);

            if (servicePtr == IntPtr.Zero)
            {
                Trace.WriteLine(String.Format("Failed to open service: {0} Error provided was: 0x{1:X}", serviceName, GetLastError()));
                return false;
            }
            // Type, start and error control are passed as SERVICE_NO_CHANGE, and null strings and
            // a zero tag pointer leave those settings unchanged. Only the dependency list is
            // replaced.
            if( !ChangeServiceConfig(servicePtr, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, GetDependencyCharArray(dependencies), null, null, null))
            {
                Trace.WriteLine(String.Format("Failed to change service dependenices for service {0}. Error provided was: 0x{1:X}", serviceName, GetLastError()));
                return false;
            }

            return true;
        }
        finally
        {
            if (servicePtr != IntPtr.Zero)
            {
                CloseServiceHandle(servicePtr);
            }
            if (man != IntPtr.Zero)
            {
                CloseServiceHandle(man);
            }
        }
    }

    /// <summary>
    /// Removes the named service returning true execution is done and the service was removed, false otherwise
    /// </summary>
    /// <param name="serviceName">The short name of the service to delete</param>
    /// <returns>True if delete is OK, false otherwise</returns>
    public static bool RemoveService(String serviceName)
    {
        if (String.IsNullOrEmpty(serviceName))
            throw new ArgumentNullException(@"serviceName");
        
        // Both handles start as zero so the finally block closes only those that were actually
        // opened.
        IntPtr man = IntPtr.Zero, service = IntPtr.Zero;

        try
        {
            // Every failure returns false with no trace. That includes a service that does not
            // exist.
            man = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (man == IntPtr.Zero)
            {
                return false;
            }
            service = OpenService(man, serviceName, DELETE);
            if (service == IntPtr.Zero)
            {
                return false;
            }

            // DeleteService only marks the service for deletion. It is removed once all open
            // handles to it are closed, including the one closed below.
            return DeleteService(service);
        }
        finally
        {
            if (service != IntPtr.Zero)
            {
                CloseServiceHandle(service);
            }
            if (man != IntPtr.Zero)
            {
                CloseServiceHandle(man);
            }
        }
    }

    }
}
