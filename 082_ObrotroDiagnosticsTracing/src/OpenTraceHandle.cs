/*
 * Owns an ETW trace handle in a SafeHandle, so CloseTrace runs on release; -1 counts as invalid.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    ///            Wraps an ETW session handle in a SafeHandle.
    /// </summary>
    [SecurityCritical]
    internal sealed class OpenTraceHandle : SafeHandleMinusOneIsInvalid
    {
        private OpenTraceHandle()
            : base(true)
        {
        }

        public OpenTraceHandle(ulong handle)
            : base(true)
        {
            // The ulong is reinterpreted as long to build the IntPtr.
            SetHandle(new IntPtr((long)handle));
        }

        [SecurityCritical]
        protected override unsafe bool ReleaseHandle()
        {
            // Release reports success only when CloseTrace returns 0.
            return NativeMethods.CloseTrace((ulong)handle.ToPointer()) == 0;
        }
    }
}
