using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange
{
    /// <summary>
    /// Abstract class that represents the <see cref="SafeHandleWithBuffer" /> class that defines
    /// access methods that will release the unmanaged CryptoAPI handles.
    /// </summary>
    [SecurityCritical(SecurityCriticalScope.Everything)]
    public abstract class SafeHandleWithBuffer : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Stores the data buffer held on the handle.
        /// </summary>
        IntPtr m_dataBuffer;

        /// <summary>
        /// When overridden in an derived class, executes the code required to free the handle.
        /// </summary>
        /// <returns>true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false. In this case, generates a releaseHandleFailed MDA Managed Debugger Assistant.</returns>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        protected abstract bool ReleaseNativeHandle();

        /// <summary>
        /// Constructor.
        /// </summary>
        protected SafeHandleWithBuffer()
            : base(true)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the handle is invalid.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                // The handle counts as valid if either the native handle or the data buffer is
                // set. This keeps ReleaseHandle running when only the buffer was allocated, so
                // that memory is still freed. It also overrides the zero-or-minus-one rule of the
                // base class: a handle of -1 with no buffer is treated as valid here.
                return handle == IntPtr.Zero && m_dataBuffer == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets or sets the buffer the key is held on.
        /// </summary>
        public IntPtr DataBuffer
        {
            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            get
            {
                return m_dataBuffer;
            }

            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            set
            {
                m_dataBuffer = value;
            }
        }

        /// <summary>
        /// Releases the buffer stored on the key.
        /// </summary>
        /// <returns>Returns true once the buffer is freed.</returns>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        protected virtual bool ReleaseBuffer()
        {
            // The buffer is assumed to come from the COM task allocator, such as
            // Marshal.AllocCoTaskMem. Memory from any other allocator must not be assigned to
            // DataBuffer.
            Marshal.FreeCoTaskMem(m_dataBuffer);
            return true;
        }

        /// <summary>
        /// Releases the handle.
        /// </summary>
        /// <returns>Returns true if the handle and the buffer were released successfully.</returns>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        protected sealed override bool ReleaseHandle()
        {
            // The result starts as false, so when the native handle is zero the &= below keeps the
            // overall result false, even if the buffer is freed successfully. The buffer is freed
            // after the native object is released, in this order.
            bool result = false;
            if (handle != IntPtr.Zero)
                result = ReleaseNativeHandle();

            if (m_dataBuffer != IntPtr.Zero)
                result &= ReleaseBuffer();

            return result;
        }
    }
}
