namespace Obrotro.DeliveryServices.Security.Native
{
    using System;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Security;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// A kernel handle (such as a logon token) released with CloseHandle.
    /// </summary>
    public class SafeCloseHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeCloseHandle() : base(true)
        {
        }

        public SafeCloseHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
        {
            SetHandle(handle);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool CloseHandle(IntPtr handle);

        protected override bool ReleaseHandle()
        {
            return CloseHandle(handle);
        }
    }

    /// <summary>
    /// An access token handle; its security descriptor is read and written by <see cref="TokenSecurity"/>.
    /// </summary>
    public sealed class SafeToken : SafeCloseHandle
    {
        public SafeToken()
        {
        }

        public SafeToken(IntPtr handle, bool ownsHandle) : base(handle, ownsHandle)
        {
        }
    }

    /// <summary>
    /// A connection to the LSA, from LsaRegisterLogonProcess or LsaConnectUntrusted.
    /// </summary>
    public sealed class SafeLsaLogonProcessHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeLsaLogonProcessHandle() : base(true)
        {
        }

        [DllImport("secur32.dll", SetLastError = false)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int LsaDeregisterLogonProcess(IntPtr lsaHandle);

        protected override bool ReleaseHandle()
        {
            // non-negative NTSTATUS values indicate success
            return LsaDeregisterLogonProcess(handle) >= 0;
        }
    }

    /// <summary>
    /// A buffer that the LSA allocated and hands back, freed with LsaFreeReturnBuffer.
    /// </summary>
    public sealed class SafeLsaReturnBufferHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeLsaReturnBufferHandle() : base(true)
        {
        }

        [DllImport("secur32.dll", SetLastError = false)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int LsaFreeReturnBuffer(IntPtr buffer);

        protected override bool ReleaseHandle()
        {
            return LsaFreeReturnBuffer(handle) >= 0;
        }
    }

    /// <summary>
    /// Memory from Marshal.AllocHGlobal, freed with Marshal.FreeHGlobal.
    /// </summary>
    public sealed class SafeHGlobalHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeHGlobalHandle() : base(true)
        {
        }

        /// <summary>
        /// Allocates <paramref name="size"/> bytes of unmanaged memory, owned by the returned handle.
        /// </summary>
        public static SafeHGlobalHandle AllocHGlobal(uint size)
        {
            var result = new SafeHGlobalHandle();
            result.SetHandle(Marshal.AllocHGlobal((int)size));
            return result;
        }

        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}
