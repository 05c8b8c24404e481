/*
 * Publishes trace messages as classic ETW events through advapi32 and keeps a per-module registry
 * entry under HKLM that records the module GUID and an install reference count. InitializeProvider
 * writes that entry and registers the module GUID with RegisterTraceGuids. The control callback
 * then receives enable and disable requests, takes the logger handle, level and flags from ETW,
 * and derives a category filter that it passes to the SetChangeCategoryFilterCallback callback and
 * to CaptureSessionChanged subscribers. Every Trace* helper and ListenerWrite funnel into Write,
 * which builds a stack TRACE_BUFFER from a header and two MOF fields prepared once at
 * initialization, plus the flag, level and message. Dispose frees the native buffers and the
 * registration, then decrements or removes the registry entry, deleting parent keys only when they
 * are empty.
 */
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.ConstrainedExecution;
    using System.Security;
    using System.Security.Permissions;
    using System.Threading;
    using System.Diagnostics;
    using System.Configuration;
    using System.IO.Compression;
    using System.Text;
    using Microsoft.Win32;
    using Microsoft.Win32.SafeHandles;
    using System.Reflection;

    /// <summary>
    /// CDF Provider
    /// </summary>
    public class CdfProvider : CtxTraceListener, ITraceProvider, ITraceProviderInfo
    {
        /// <summary>
        /// Registry paths under HKLM nest as base, Tracing and Tracing\Modules; each module gets a
        /// subkey named after the provider's Name under the Modules key, and CdfUninstall deletes
        /// them bottom-up only once they are empty.
        /// </summary>
        internal const string CdfRegBase =
            "SYSTEM\\CurrentControlSet\\Control\\Obrotro";

        internal const string CdfRegTracing =
            "SYSTEM\\CurrentControlSet\\Control\\Obrotro\\Tracing";

        internal const string CdfRegTracingModules =
            "SYSTEM\\CurrentControlSet\\Control\\Obrotro\\Tracing\\Modules";

        /// <summary>
        /// DWORD value under the Tracing key, read and written by IsCdfNetUseDbgPrintEnabled;
        /// CdfUninstall deletes it before checking whether the Tracing key is empty.
        /// </summary>
        private const string CdfNetUseDbgPrint = "CDF.NetUseDbgPrint";

        /// <summary>
        /// DWORD in the module key counting installs: CdfInstall adds one, CdfUninstall subtracts
        /// one and removes the key only when the count reaches zero under the rules there.
        /// </summary>
        private const string CdfReferenceCount = "ReferenceCount";

        private const string CdfIsDotNetAssembly = "IsDotNetAssembly";

        /// <summary>
        /// IsInstalled requires Enabled to be a DWORD, GUID to equal the module GUID, and values
        /// named exactly Flags and Level to exist; CdfInstall writes all of them.
        /// </summary>
        private const string CdfEnabled = "Enabled";

        internal const string CdfGuid = "GUID";

        private const string CdfFlags = "Flags";

        private const string CdfLevel = "Level";

        /// <summary>
        /// Static switches shared by every provider in the process: with the default true, an
        /// explicit Uninstall removes the module key regardless of ReferenceCount, and with
        /// auto-uninstall false, Dispose never lets the count fall below one.
        /// </summary>
        private static bool s_ignoreReferenceCountDuringUninstall = true;

        private static bool s_autoUninstallEnabled = false;

        /// <summary>
        /// Starts at DefaultAllowSessionTakeover; because static field initializers run before the
        /// static constructor body, the Cdf.AllowSessionTakeOver app setting can then override it.
        /// </summary>
        private static bool s_allowSessionTakeover = DefaultAllowSessionTakeover;

        /// <summary>
        /// Category set derived from the latest enable flags and level in ControlCallbackImpl; None
        /// whenever capture is off.
        /// </summary>
        private TraceCategoryIds m_categoryFilter;

        /// <summary>
        /// Enable flags of the current session, compared bitwise against each write's flag by
        /// ShouldWrite and WriteIf.
        /// </summary>
        private int m_etwFlag;

        /// <summary>
        /// Nonzero once RegisterTraceGuids succeeds; CdfCleanup unregisters it and resets it to
        /// zero, which is what IsInitialized tests.
        /// </summary>
        private ulong m_registrationHandle;

        /// <summary>
        /// Logger handle that TraceEvent writes to; zero until the first control callback adopts
        /// one, and replaced on a session takeover.
        /// </summary>
        internal ulong m_sessionHandle;

        /// <summary>
        /// The header and the first two MOF fields are built once in CdfInitialize and copied into
        /// every event by Write, so they must stay valid until CdfCleanup zeroes them.
        /// </summary>
        internal NativeMethods.EVENT_TRACE_HEADER m_traceHeader;

        internal NativeMethods.MOF_FIELD m_mofField0;

        internal NativeMethods.MOF_FIELD m_mofField1;

        /// <summary>
        /// Unmanaged buffers the first two MOF fields point at: a two-byte value and the
        /// null-terminated provider name; ReleaseHandle frees them with LocalFree.
        /// </summary>
        private SafeLocalAllocHandle m_messageNumberHandle;

        private SafeLocalAllocHandle m_moduleNameHandle;

        /// <summary>
        /// Set by SetChangeCategoryFilterCallback and called with each new filter from
        /// CdfInitialize and ControlCallbackImpl.
        /// </summary>
        private ChangeCategoryFilter m_changeCategoryFilter;

        private Session m_session; // represents previous session before a "take-over"

        /// <summary>
        /// Holding the delegate in a field keeps it reachable for the garbage collector while
        /// native ETW code still holds the function pointer passed to RegisterTraceGuids.
        /// </summary>
        private NativeMethods.ControlCallback m_controlCallback;

        /// <summary>
        /// GUID placed in the registration record and in every event header; it is separate from
        /// the module GUID that RegisterTraceGuids registers as the control GUID.
        /// </summary>
        internal static readonly Guid MessageGuid = new Guid("1c7af7a9-d188-4604-a430-9c378087ca5d");

        /// <summary>
        /// The Trace* helpers write without any filter check; each passes a fixed flag and level
        /// pair that matches the bit and minimum level ControlCallbackImpl uses for the same
        /// category, so after a callback ShouldWrite with that pair is true exactly when the
        /// category is in the filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            this.Write((int)1024, (int)6, message);
        }

        /// <summary>
        /// The format overloads pass a null format provider, so string.Format uses the current
        /// culture; formatting happens even when nobody is capturing.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            this.Write((int)1024, (int)6, string.Format((IFormatProvider)null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            this.Write((int)0x2, (int)5, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            this.Write((int)0x2, (int)5, string.Format((IFormatProvider)null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            this.Write((int)64, (int)2, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            this.Write((int)64, (int)2, string.Format((IFormatProvider)null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            this.Write((int)0x1, (int)1, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            this.Write((int)0x1, (int)1, string.Format((IFormatProvider)null, format, args));
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no message is given, so a bare
        /// call traces which method was entered or left.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([System.Runtime.CompilerServices.CallerMemberName] string message = "")
        {
            this.Write((int)8, (int)8, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            this.Write((int)8, (int)8, string.Format((IFormatProvider)null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            this.Write((int)16, (int)7, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            this.Write((int)16, (int)7, string.Format((IFormatProvider)null, format, args));
        }

        public override bool IsThreadSafe
        {
            get { return true; }
        }

        public bool IsInitialized
        {
            get { return m_registrationHandle != 0; }
        }

        /// <summary>
        /// m_etwLevel is -3 before initialization, -2 while registration ran without a callback, -1
        /// when the session disabled events, and the ETW level (0 or more) while capturing.
        /// </summary>
        public bool IsCapturing
        {
            get
            {
                return m_etwLevel >= 0;
            }
        }

        /// <summary>
        /// Returns the raw field, so it can be negative when nothing is capturing.
        /// </summary>
        public int Level
        {
            get
            {
                return m_etwLevel;
            }
        }

        public int Flag
        {
            get
            {
                return m_etwFlag;
            }
        }

        /// <summary>
        /// Example: flags 0x41 and level 4 make ShouldWrite(64, 2) true, while ShouldWrite(2, 5)
        /// fails on both the missing bit 2 and the level.
        /// </summary>
        public bool ShouldWrite(int flag, int level)
        {
            return (((m_etwFlag & flag) != 0) && ((m_etwLevel >= level)));
        }

        /// <summary>
        /// Starts at -3 so IsCapturing is false before CdfInitialize sets the -2 marker.
        /// </summary>
        private int m_etwLevel = -3;

        public event EventHandler<CdfCaptureChangedEventArgs> CaptureSessionChanged;

        /// <summary>
        /// Reading the event once through Volatile.Read means a handler removed on another thread
        /// between the null check and Invoke cannot cause a call on null.
        /// </summary>
        protected virtual void OnCaptureSessionChanged(bool isCapturing, int level, int flag, TraceCategoryIds categoryFilter)
        {
            EventHandler<CdfCaptureChangedEventArgs> temp = Volatile.Read(ref CaptureSessionChanged);
            if (temp != null)
            {
                temp.Invoke(this, new CdfCaptureChangedEventArgs(isCapturing, level, flag, categoryFilter));
            }
        }

        public CdfProvider()
        {
        }

        public CdfProvider(string name) : base(name)
        {
        }

        /// <summary>
        /// Derives the module GUID from the name with Rfc4122.GenerateGuidFromName, so callers need
        /// not supply one.
        /// </summary>
        public static CdfProvider Create(string name)
        {
            return Create(name, Rfc4122.GenerateGuidFromName(name).ToString());
        }

        /// <summary>
        /// Returns the existing instance that LookupInstance finds for the name, in which case the
        /// GUID argument is ignored. Otherwise it builds one whose settings getter answers only
        /// ModuleGuidAttribute, compared case-insensitively, and returns null for every other key.
        /// </summary>
        public static CdfProvider Create(string name, string moduleGuid)
        {
            CtxTraceListener listener;
            if (LookupInstance(name, out listener))
            {
                return (CdfProvider)listener;
            }

            CdfProvider result = new CdfProvider(name);

            result.InitializeProvider((obj, key) =>
            {
                if (!string.Equals(key, CtxTraceListener.ModuleGuidAttribute, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                return moduleGuid;
            }, false);

            return result;
        }

        protected override string[] GetSupportedAttributes()
        {
            return new[] { EnabledAttribute, ModuleGuidAttribute };
        }

        protected internal override void SetChangeCategoryFilterCallback(ChangeCategoryFilter changeCategoryFilter)
        {
            m_changeCategoryFilter = changeCategoryFilter;
        }

        protected internal override TraceCategoryIds CategoryFilter
        {
            get { return m_categoryFilter; }
        }

        /// <summary>
        /// Runs the base setup first, then installs the registry entry (skipped silently when the
        /// account lacks write access to HKLM) and registers with ETW; CdfInitialize's result is
        /// not returned, so a failed registration shows only as IsInitialized being false.
        /// </summary>
        protected internal override CtxTraceListener InitializeProvider(SettingGetter settingGetter, bool isListener)
        {
            base.InitializeProvider(settingGetter, isListener);

            // going to work even if settingGetter says Enabled=0
            try
            {
                this.CdfInstall();
            }
            catch (UnauthorizedAccessException)
            {
                // account the process is running under does not have privileges to write to the registry
            }
            this.CdfInitialize();

            return this;
        }

        /// <summary>
        /// On any failure the exception is logged, CdfCleanup releases whatever was created, and
        /// the method returns false.
        /// </summary>
        private unsafe bool CdfInitialize()
        {
            try
            {
                // All four arguments equal to -1 hit the early return in ControlCallbackImpl, so
                // this call leaves every field unchanged.
                ControlCallbackImpl(-1, new IntPtr(-1), new IntPtr(-1), new IntPtr(-1));
                NativeMethods.TraceGuidRegistration userGuid = default(NativeMethods.TraceGuidRegistration);
                userGuid.guid = MessageGuid;                
                m_controlCallback = this.ControlCallbackImpl;
                // Throws FormatException if m_moduleGuid is not a GUID string, which lands in the
                // catch below.
                Guid providerGuid = new Guid(m_moduleGuid);
                // following addresses race condition identified in change set 74027,
                // among multiple threads using multiple Tracing objects in a single process
                m_etwLevel = -2;
                // if control-callback is given time to run to completion, within the current 
                // thread, then m_etwLevel will no longer be -2 after the call returns.
                int returnCode = NativeMethods.RegisterTraceGuids(m_controlCallback, IntPtr.Zero,
                    ref providerGuid, 1, ref userGuid, null, null, out m_registrationHandle);
                // A nonzero Win32 error code from registration becomes a Win32Exception so that
                // the catch cleans up.
                if (returnCode != 0)
                {
                    throw new Win32Exception(returnCode);
                }
                // The callback's finally block always overwrites m_etwLevel, so -2 here means no
                // callback ran; the provider then publishes an explicit not-capturing state while
                // m_etwLevel stays -2.
                if (m_etwLevel == -2)
                {
                    // RegisterTraceGuids DID NOT invoke the control-callback
                    m_categoryFilter = TraceCategoryIds.None;
                    if (m_changeCategoryFilter != null)
                    {
                        m_changeCategoryFilter(this, TraceCategoryIds.None);
                    }
                    OnCaptureSessionChanged(false, -1, 0, TraceCategoryIds.None);
                }

                m_traceHeader.Guid = MessageGuid;
                m_traceHeader.Flags = 1179648U; // WNODE_FLAG_TRACED_GUID | WNODE_FLAG_USE_MOF_PTR  
                m_traceHeader.Type = 255; // Type = 0xff // MOF tracepoint
                // Size is the 48-byte header plus five 16-byte MOF_FIELD entries, 48 + 5 * 16 =
                // 128, matching the five fields Write fills; the other MOF slots in TRACE_BUFFER
                // are not counted.
                m_traceHeader.Size = (ushort)(sizeof(NativeMethods.EVENT_TRACE_HEADER) + (5 * sizeof(NativeMethods.MOF_FIELD)));
                m_mofField0.Length = sizeof(ushort);
                // The first field's buffer holds a single ushort set to 1, which every event
                // carries unchanged.
                m_messageNumberHandle = NativeMethods.LocalAlloc(NativeMethods.LMEM_ZEROINIT, (UIntPtr)((uint)m_mofField0.Length));
                ushort* p16 = (ushort*)m_messageNumberHandle.DangerousGetHandle();
                *p16 = 1;
                m_mofField0.DataPtr = (ulong)p16;
                // Name plus a terminating null, in UTF-16 bytes; a name like "Core" gives (4 + 1)
                // * 2 = 10 bytes.
                m_mofField1.Length = (uint)((Name.Length + 1) * sizeof(char));
                m_moduleNameHandle = NativeMethods.LocalAlloc(NativeMethods.LMEM_ZEROINIT, (UIntPtr)((uint)m_mofField1.Length));
                char* pNameZ = (char*)m_moduleNameHandle.DangerousGetHandle();
                // Name is pinned so its chars can be copied into the unmanaged buffer, which
                // outlives this method and is freed only by CdfCleanup.
                fixed (char* pName = Name)
                {
                    for (uint nameIndex = 0; nameIndex < Name.Length; ++nameIndex)
                    {
                        pNameZ[nameIndex] = pName[nameIndex];
                    }
                }
                // The terminator is written explicitly even though LMEM_ZEROINIT already zeroed
                // the buffer.
                pNameZ[Name.Length] = (char)'\0';
                m_mofField1.DataPtr = (ulong)pNameZ;                
                return true;
            }
            catch (Exception ex)
            {
                TraceModules.System.TraceError(ex.ToString());
            }
            CdfCleanup();
            return false;
        }

        /// <summary>
        /// Handles ETW enable and disable requests: it works out which logger session to follow,
        /// then the finally block always publishes the resulting level, flags and category filter,
        /// even when the body threw or returned early.
        /// </summary>
        [SecurityCritical]
        private uint ControlCallbackImpl(
            [In] int requestCode, // IOCTL_WMI_ENABLE_EVENTS or IOCTL_WMI_DISABLE_EVENTS
            [In] IntPtr context,  // WMI registration context
            [In] IntPtr reserved, // Reserved - Not Used
            [In] IntPtr buffer    // Context for the control request
            )
        {
            // ControlCallback invoked needlessly during "Dispose" clean-up phase, ignore. 
            if ((buffer.ToInt64() == -1) && (requestCode == -1) && (context.ToInt64() == -1) && (reserved.ToInt64() == -1))
            {
                return 0;
            }

            // The defaults mean not capturing; any path that leaves them untouched, including an
            // exception, ends with m_etwLevel at -1 and an empty filter.
            bool newIsCapturing = false;
            int newLevel = 0;
            int newFlags = 0;

            try
            {
                try
                {
                    // An all-ones handle is the failure result; the thrown Win32Exception takes
                    // the last Win32 error and is only logged by the inner catch.
                    ulong loggerHandle = NativeMethods.GetTraceLoggerHandle(buffer);
                    if (loggerHandle == unchecked((ulong)-1L))
                    {
                        newIsCapturing = false;
                        newLevel = newFlags = 0;
                        throw new Win32Exception();
                    }
                    if (m_sessionHandle == 0) // initial ever control-callback invocation
                    {
                        m_sessionHandle = loggerHandle;
                    }
                    else if (loggerHandle == 0) // control-callback invocation caused by RegisterTraceGuids after initial ever control-callback invocation
                    {
                        // A zero logger handle after the first callback: with takeover allowed, a
                        // saved session is restored as the current state; with none saved, the
                        // defaults stay and capture switches off.
                        if (s_allowSessionTakeover)
                        {
                            lock (SyncRoot)
                            {
                                if (m_session != null)
                                {
                                    // restore "previous session"
                                    newIsCapturing = m_session.CategoryFilter != TraceCategoryIds.None;
                                    newLevel = m_etwLevel = m_session.EtwLevel;
                                    newFlags = m_etwFlag = m_session.EtwFlag;
                                    m_categoryFilter = m_session.CategoryFilter;
                                    m_sessionHandle = m_session.Handle;
                                    m_session = null;
                                }
                            }
                        }
                        else
                        {
                            // as if NO take over
                            newIsCapturing = m_categoryFilter != TraceCategoryIds.None;
                            // Without takeover, the current state is republished unchanged.
                            newLevel = m_etwLevel;
                            newFlags = m_etwFlag;
                        }
                        // Returning here skips the level and flag queries below, but the finally
                        // block still applies the values chosen above.
                        return 0;
                    }
                    else if (loggerHandle != m_sessionHandle)
                    {
                        // A different nonzero logger means another session enabled the provider;
                        // with takeover allowed, the replaced session is saved and the new logger
                        // is followed.
                        if (s_allowSessionTakeover)
                        {
                            lock (SyncRoot)
                            {
                                // Only the first replaced session is saved, so a chain of
                                // takeovers restores the original session, not an intermediate
                                // one.
                                if (m_session == null)
                                {
                                    // save "previous session"
                                    m_session = new Session()
                                    {
                                        Handle = m_sessionHandle,
                                        EtwLevel = m_etwLevel,
                                        EtwFlag = m_etwFlag,
                                        CategoryFilter = m_categoryFilter
                                    };
                                }
                            }
                            m_sessionHandle = loggerHandle;
                        }
                        else
                        {
                            // as if NO take over
                            newIsCapturing = m_categoryFilter != TraceCategoryIds.None;
                            // These values are replaced just below by a query against the
                            // unchanged m_sessionHandle, which keeps the provider on its original
                            // session.
                            newLevel = m_etwLevel;
                            newFlags = m_etwFlag;
                        }
                    }

                    // Any request code other than WMI_ENABLE_EVENTS counts as a disable; level and
                    // flags are read from whichever session is now current.
                    newIsCapturing = (requestCode == NativeMethods.WMI_ENABLE_EVENTS);
                    newLevel = NativeMethods.GetTraceEnableLevel(m_sessionHandle);
                    newFlags = NativeMethods.GetTraceEnableFlags(m_sessionHandle);
                }
                catch (Exception ex)
                {
                    TraceModules.System.TraceError(ex.ToString());
                }
            }
            finally
            {
                // Disabled capture is stored as level -1, so every ShouldWrite and WriteIf check
                // fails regardless of flags.
                m_etwLevel = newIsCapturing ? newLevel : -1; // more than just assert policy
                m_etwFlag = newFlags;

                // Each category needs its flag bit and a minimum level; flags 0x41 with level 4
                // give Warning and Error only, since Information needs bit 2 and level 5.
                TraceCategoryIds newFilter = TraceCategoryIds.None;
                if (newIsCapturing)
                {
                    if (((newFlags & 1024) != 0) && (newLevel >= 6))
                    {
                        newFilter = (newFilter | TraceCategoryIds.Verbose);
                    }
                    if (((newFlags & 2) != 0) && (newLevel >= 5)) 
                    {
                        newFilter = (newFilter | TraceCategoryIds.Information);
                    }
                    if (((newFlags & 64) != 0) && (newLevel >= 2)) 
                    {
                        newFilter = (newFilter |TraceCategoryIds.Warning);
                    }
                    if (((newFlags & 1) != 0) && (newLevel >= 1)) 
                    {
                        newFilter = (newFilter |TraceCategoryIds.Error);
                    }
                    if (((newFlags & 16) != 0) && (newLevel >= 7)) 
                    {
                        newFilter = (newFilter |TraceCategoryIds.Performance);
                    }
                    if (((newFlags & 8) != 0) && (newLevel >= 8)) 
                    {
                        newFilter = (newFilter |TraceCategoryIds.EntryExit);
                    }
                    m_categoryFilter = newFilter;
                }
                else
                {
                    m_categoryFilter = TraceCategoryIds.None;
                }
                // Listeners receive newFilter, which is None whenever capture is off.
                if (m_changeCategoryFilter != null)
                {
                    m_changeCategoryFilter(this, newFilter);
                }
                OnCaptureSessionChanged(newIsCapturing, newLevel, newFlags, newFilter);
            }
            return 0;
        }

        /// <summary>
        /// Looks up the flag and level for the category's index in CdfMappings and writes without
        /// checking ShouldWrite.
        /// </summary>
        public override void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            InitializeListenerIfNeeded();

            this.Write(
                CdfMappings.Flags[traceCategory.Index],
                CdfMappings.Levels[traceCategory.Index],
                message);
        }

        /// <summary>
        /// No filtering happens here, so callers that want the enable check use WriteIf or
        /// ShouldWrite first; a null message throws before anything is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]  // 4M profiling hot spot
        public unsafe void Write(int flag, int level, string message)
        {
            // The buffer lives on the stack, and MOF fields 2 to 4 point at the flag and level
            // parameters and the pinned message. These addresses are valid only until this method
            // returns, which is why TraceEvent runs inside the fixed block.
            NativeMethods.TRACE_BUFFER traceBuffer;
            traceBuffer.Header = m_traceHeader;
            traceBuffer.MofField0 = m_mofField0;
            traceBuffer.MofField1 = m_mofField1;
            traceBuffer.MofField2.Length = sizeof(int);
            traceBuffer.MofField2.DataPtr = (ulong)(&flag);
            traceBuffer.MofField3.Length = sizeof(int);
            traceBuffer.MofField3.DataPtr = (ulong)(&level);
            // Counts the message plus the terminating null char that .NET strings keep after their
            // last char; "abc" gives (3 + 1) * 2 = 8 bytes.
            traceBuffer.MofField4.Length = (uint)((message.Length + 1) * sizeof(char));
            fixed (char* pMessage = message)
            {
                traceBuffer.MofField4.DataPtr = (ulong)(pMessage);
                // The TraceEvent result is discarded, and m_sessionHandle is zero until the first
                // control callback.
                NativeMethods.TraceEvent(m_sessionHandle, &traceBuffer);
            }
        }

        /// <summary>
        /// Same test as ShouldWrite, inlined so disabled messages cost only two comparisons; the
        /// message string is still built by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)] // 4M profiling hot spot
        public void WriteIf(int flag, int level, string message)
        {
            if (((m_etwFlag & flag) != 0) && (m_etwLevel >= level))
            {
                this.Write(flag, level, message);
            }
        }

        /// <summary>
        /// Interop declarations for the classic ETW provider API in advapi32 and
        /// LocalAlloc/LocalFree in kernel32; the structs use Pack = 4 so field offsets match the
        /// native layouts noted beside each field.
        /// </summary>
        [SuppressUnmanagedCodeSecurity] // NativeMethods class defined to suppress...
        internal static class NativeMethods
        {
            // http://msdn.microsoft.com/en-us/library/aa363336%28v=VS.85%29.aspx
            // Contains the context used by the ControlCallback function to receive ETW events.
            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            public struct TraceGuidRegistration
            {
                // http://msdn.microsoft.com/en-us/library/aa363335.aspx
                // using System.Runtime.InteropServices.In|Out are suggested not required
                // using raw type 'void*' or 'char*' plus 'GUID' raises NullReferenceException
                public object guid; // maps GUID*, PCGUID, REFGUID
                public IntPtr handle; // maps TRACEHANDLE
            }

            /// <summary>
            /// ControlCallbackImpl treats this request code as enable and every other code as
            /// disable.
            /// </summary>
            public const int WMI_ENABLE_EVENTS = 4;

            public const int ERROR_INVALID_FLAG_NUMBER = 186;

            public const int ERROR_INVALID_HANDLE = 6;

            public const int ERROR_NOT_ENOUGH_MEMORY = 8;
            
            public const int ERROR_OUTOFMEMORY = 14;

            public const int ERROR_INVALID_PARAMETER = 87;

            public const int ERROR_MORE_DATA = 234; // (0xEA)

            /// <summary>
            /// Registers one trace class GUID under the control GUID and returns a registration
            /// handle; a nonzero return is a Win32 error code.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true, CharSet = CharSet.Unicode)]
            public static extern int RegisterTraceGuids(
                ControlCallback requestAddress,
                IntPtr          requestContext,
                [In] ref Guid   controlGuid,
                [In] int        guidCount,
                [In] ref TraceGuidRegistration traceGuidReg,
                [In,Optional]      string mofImagePath,
                [In,Optional]      string mofResourceName,
                [Out] out ulong    registrationHandle);

            [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern int UnregisterTraceGuids([In] ulong registrationHandle);

            [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static unsafe extern int TraceEvent(
                [In]  ulong  sessionHandle,
                [In]  void*  inBuffer);

            /// <summary>
            /// Reads the logger handle from the buffer passed to the control callback;
            /// ControlCallbackImpl treats all ones as failure.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U8)] // LONG64
            public static extern ulong GetTraceLoggerHandle([In] IntPtr buffer);

            [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern int GetTraceEnableFlags([In] ulong sessionHandle);

            [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            [return: MarshalAs(UnmanagedType.U1)]
            public static extern byte GetTraceEnableLevel([In] ulong sessionHandle);

            /// <summary>
            /// Returns the allocation wrapped in SafeLocalAllocHandle, so it is freed by
            /// ReleaseHandle.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern SafeLocalAllocHandle LocalAlloc([In] uint uFlags, [In] UIntPtr sizetDwBytes);

            [DllImport("kernel32.dll", SetLastError = true)]
            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            public static extern IntPtr LocalFree(IntPtr handle);

            // LMEM_ZEROINIT
            public const uint LMEM_ZEROINIT = 0x0040;
            
            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            public struct EVENT_TRACE_HEADER
            {
                public ushort Size;             // Offset (0), Size (2), Total (2)
                public ushort FiledTypeFlags;   // Offset (2), Size (2), Total (4)
                public byte Type;               // Offset (4), Size (1), Total (5)
                public byte Level;              // Offset (5), Size (1), Total (6)
                public ushort Version;          // Offset (6), Size (2), Total (8)
                public ulong HistoricalContext; // Offset (8), Size (8), Total (16), Thread = ThreadId
                public long TimeStamp;          // Offset (16), Size (8), Total (24)
                public Guid Guid;               // Offset (24), Size (16), Total (40)
                public uint ClientContext;      // Offset (40), Size (4), Total (44)
                public uint Flags;              // Offset (44), Size (4), Total (48)
            }

            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            public struct MOF_FIELD
            {
                public ulong DataPtr;   // Offset (0), Size (8), Total (8)
                public uint Length;     // Offset (8), Size (4), Total (12)
                public uint DataType;   // Offset (12), Size (4), Total (16)
            }

            /// <summary>
            /// Write fills Header and MofField0 to MofField4; the header's Size limits ETW to those
            /// five fields.
            /// </summary>
            [StructLayout( LayoutKind.Sequential, Pack = 4 )]
            public struct TRACE_BUFFER
            {
                public EVENT_TRACE_HEADER Header;    // Offset (0), Size (24+16+24+4+4), Total (72)
                public MOF_FIELD  MofField0;    // Offset (72), Size (8+4+4), Total (88)
                public MOF_FIELD  MofField1;    // Offset (88), Size (8+4+4), Total (104)
                public MOF_FIELD  MofField2;    // Offset (104), Size (8+4+4), Total (120)
                public MOF_FIELD  MofField3;    // Offset (120), Size (8+4+4), Total (136)
                public MOF_FIELD  MofField4;    // Offset (136), Size (8+4+4), Total (152)
                public MOF_FIELD  MofField5;    // Offset (152), Size (8+4+4), Total (168)
                public MOF_FIELD  MofField6;    // Offset (168), Size (8+4+4), Total (184)
                public MOF_FIELD  MofField7;    // Offset (184), Size (8+4+4), Total (200)
                public MOF_FIELD  MofField8;    // Offset (200), Size (8+4+4), Total (216)
            }

            /// <summary>
            /// _PADDING_ is fixed at 48 bytes by its StructLayout Size, so Padding occupies 48
            /// bytes after Level regardless of its single declared field.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            public struct CTXCDF_CONTROL
            {
                public ulong Logger;
                public int Flags;
                public ushort Reserved1;
                public byte Reserved2;
                public byte Level;
                    
                [System.Runtime.CompilerServices.UnsafeValueType]
                [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size= 48)]
                public struct _PADDING_
                {
                    public uint FixedElementField;
                }
                
                public _PADDING_ Padding;
            }

            /// <summary>
            /// Signature ETW calls for enable and disable requests; ControlCallbackImpl implements
            /// it, and the delegate must stay alive for as long as the registration does.
            /// </summary>
            public delegate uint ControlCallback(
                [In] int   requestCode, // IOCTL_WMI_ENABLE_EVENTS or IOCTL_WMI_DISABLE_EVENTS
                [In] IntPtr  context,   // WMI registration context
                [In] IntPtr  reserved,  // Reserved - Not Used
                [In] IntPtr  buffer     // Context for the control request
            );

            [StructLayout(LayoutKind.Sequential, Pack=4)]
            public  struct CTXCDF_REGISTRATION
            {
                public unsafe Guid* ControlGuid;
                public unsafe char* FriendlyName;
            }
        }

        /// <summary>
        /// True only when the module key exists, Enabled is a DWORD, GUID equals this module's GUID
        /// ignoring case, and values named exactly Flags and Level exist; their contents are not
        /// checked, and any registry error is logged and reported as false.
        /// </summary>
        public bool IsInstalled()
        {
            string fullPath = CdfRegTracingModules + @"\" + Name;
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(fullPath))
                {
                    if (regKey == null)
                    {
                        return false;
                    }

                    object enabled = regKey.GetValue(CdfEnabled, null);
                    if (!(enabled is int))
                    {
                        return false;
                    }

                    string guidString = regKey.GetValue(CdfGuid, null) as string;
                    if (string.IsNullOrEmpty(guidString))
                    {
                        return false;
                    }

                    if (!string.Equals(guidString, m_moduleGuid, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    string[] valueNames = regKey.GetValueNames();

                    if (!Array.Exists(valueNames, name =>
                    {
                        if (string.Equals(name, CdfFlags, StringComparison.Ordinal))
                        {
                            return true;
                        }
                        return false;
                    }))
                    {
                        return false;
                    }

                    if (!Array.Exists(valueNames, name =>
                    {
                        if (string.Equals(name, CdfLevel, StringComparison.Ordinal))
                        {
                            return true;
                        }
                        return false;
                    }))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                TraceModules.System.TraceError(ex.ToString());
            }
            return false;
        }

        protected internal override void Install(IInstallerLogger logger)
        {
            base.Install(logger);

            CdfInstall();
        }

        /// <summary>
        /// Creates or opens the module key and writes all values. Each call adds one to
        /// ReferenceCount (a missing value counts as 0, so the first install stores 1) and resets
        /// Level to 0, Flags to all bits set and Enabled to 1.
        /// </summary>
        protected internal void CdfInstall()
        {
            string fullPath = CdfRegTracingModules + @"\" + Name;
            // Opening HKLM for writing throws UnauthorizedAccessException for accounts without
            // rights, which InitializeProvider ignores.
            using (var regKey = Registry.LocalMachine.CreateSubKey(fullPath))
            {
                if (regKey == null)
                {
                    throw new InvalidOperationException("CreateSubKey(\"" + fullPath + "\") failed.");
                }
                regKey.SetValue(CdfGuid, m_moduleGuid);
                int referenceCount = (int)regKey.GetValue(CdfReferenceCount, 0) + 1;
                regKey.SetValue(CdfReferenceCount, referenceCount++);
                regKey.SetValue(CdfIsDotNetAssembly, 1);
                regKey.SetValue(CdfLevel, (int)0);
                regKey.SetValue(CdfFlags, unchecked((int)0xFFFFFFFF));
                regKey.SetValue(CdfEnabled, 1);
            }
        }

        protected internal override void Uninstall(IInstallerLogger logger)
        {
            base.Uninstall(logger);

            CdfUninstall(false);
        }

        /// <summary>
        /// disposing selects the rule set. Dispose passes true and keeps the key at a count of at
        /// least one unless AutoUninstallEnabled is set. An explicit Uninstall passes false and,
        /// with IgnoreReferenceCountDuringUninstall set, removes the key whatever its count.
        /// </summary>
        protected internal void CdfUninstall(bool disposing)
        {
            string fullPath = CdfRegTracingModules + @"\" + Name;

            try
            {
                using (var regKey = Registry.LocalMachine.OpenSubKey(fullPath, true))
                {
                    // No module key means nothing to remove; returning here also skips the
                    // parent-key cleanup.
                    if (regKey == null)
                    {
                        return;
                    }

                    // Examples: a count of 3 is written back as 2 and the method returns. A count
                    // of 1 on Dispose with auto-uninstall off is raised back to 1 and kept. A
                    // count of 1 with auto-uninstall on reaches 0 and falls through to deletion.
                    int referenceCount = (int)regKey.GetValue(CdfReferenceCount, 0);

                    referenceCount--;

                    if (disposing)
                    {
                        if (!s_autoUninstallEnabled)
                        {
                            if (referenceCount <= 0)
                            {
                                referenceCount = 1;
                            }
                        }
                    }
                    else
                    {
                        if (s_ignoreReferenceCountDuringUninstall)
                        {
                            referenceCount = 0;
                        }
                    }

                    if (referenceCount > 0)
                    {
                        regKey.SetValue(CdfReferenceCount, referenceCount);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed trying to:" + Environment.NewLine +
                                                    "\t1) Open modules registry sub-key \"" + fullPath + "\" with write access" + Environment.NewLine +
                                                    "\t2) Decrement \"ReferenceCount\"",
                                                    ex);
            }

            // Tracks the key being worked on, so the error message below names where deletion
            // failed.
            string deepestKeySoFar = null;

            // Walks upward from the module key, deleting each parent only if it has no subkeys or
            // values left, so entries saved by other modules survive; DeleteSubKey with false does
            // not throw for a key that is already gone.
            try
            {
                #region Module specific keys moved out from under Tracing key [2010.08.19]

                deepestKeySoFar = @"SYSTEM\CurrentControlSet\Control\Obrotro\Tracing\Modules" + @"\" + Name;
                Registry.LocalMachine.DeleteSubKey(deepestKeySoFar, false);
                deepestKeySoFar = CdfRegTracingModules;
                using (var regKey = Registry.LocalMachine.OpenSubKey(deepestKeySoFar, true))
                {
                    if (regKey == null)
                    {
                        return;
                    }

                    if (regKey.SubKeyCount > 0 || regKey.ValueCount > 0)
                    {
                        return;
                    }
                }
                Registry.LocalMachine.DeleteSubKey(deepestKeySoFar, false);

                #endregion

                deepestKeySoFar = CdfRegTracing;
                using (var tracingKey = Registry.LocalMachine.OpenSubKey(deepestKeySoFar, true))
                {
                    if (tracingKey == null)
                    {
                        return;
                    }
                    // CDF.NetUseDbgPrint is removed first so that this value alone does not keep
                    // the Tracing key from being deleted.
                    tracingKey.DeleteValue(CdfNetUseDbgPrint, false);
                    tracingKey.Flush();
                    if (tracingKey.SubKeyCount > 0 || tracingKey.ValueCount > 0)
                    {
                        return;
                    }
                }
                Registry.LocalMachine.DeleteSubKey(deepestKeySoFar, false);

                deepestKeySoFar = CdfRegBase;
                using (var regKey = Registry.LocalMachine.OpenSubKey(deepestKeySoFar, true))
                {
                    if (regKey == null)
                    {
                        return;
                    }

                    if (regKey.SubKeyCount > 0 || regKey.ValueCount > 0)
                    {
                        return;
                    }
                }
                Registry.LocalMachine.DeleteSubKey(deepestKeySoFar, false);
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Failed trying to delete registry sub-key \"" + deepestKeySoFar + "\"" + Environment.NewLine);
                sb.Append("The algorithm walks from \"" + fullPath + "\" to where \"SYSTEM\\CurrentControlSet\\Control\\Obrotro\"");
                sb.Append("starts and deletes the subkeys only if they are empty so as");
                sb.Append("to fully undoing what Install saves but without undoing ");
                sb.Append("entries and/or keys that other modules might have saved");

                throw new InvalidOperationException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// Holds SyncRoot while it zeroes the cached header and MOF fields, unregisters from ETW
        /// and frees both buffers. Each release step catches and logs its own failure so the rest
        /// still run, and the fields are reset so a second call does nothing more.
        /// </summary>
        private void CdfCleanup()
        {
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with lockTaken guarantees that Exit runs only if the lock was
                // acquired; the lock is reentrant, so Dispose can call this while holding
                // SyncRoot.
                Monitor.Enter(SyncRoot, ref lockTaken);

                // The MOF fields are cleared before their buffers are freed, so later copies in
                // Write carry no pointers to freed memory.
                m_traceHeader = new NativeMethods.EVENT_TRACE_HEADER();
                m_mofField0 = new NativeMethods.MOF_FIELD();
                m_mofField1 = new NativeMethods.MOF_FIELD();
                if (m_registrationHandle != 0)
                {
                    try
                    {
                        NativeMethods.UnregisterTraceGuids(m_registrationHandle);
                    }
                    catch (Exception ex)
                    {
                        TraceModules.System.TraceError(ex.ToString());
                    }
                    m_registrationHandle = 0;
                }
                if (m_messageNumberHandle != null)
                {
                    try
                    {
                        m_messageNumberHandle.Dispose();
                    }
                    catch (Exception ex)
                    {
                        TraceModules.System.TraceError(ex.ToString());
                    }
                    m_messageNumberHandle = null;
                }
                if (m_moduleNameHandle != null)
                {
                    try
                    {
                        m_moduleNameHandle.Dispose();
                    }
                    catch (Exception ex)
                    {
                        TraceModules.System.TraceError(ex.ToString());
                    }
                    m_moduleNameHandle = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncRoot);
                }
            }
        }

        /// <summary>
        /// Under SyncRoot, and only if IsDisposed is still false, frees the ETW registration and
        /// buffers, then applies the Dispose reference-count rule to the registry. Errors are
        /// logged, not thrown, and base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(SyncRoot, ref lockTaken);
                    if (!IsDisposed)
                    {
                        try
                        {
                            this.CdfCleanup();
                        }
                        catch (Exception ex)
                        {
                            TraceModules.System.TraceError(ex.ToString());
                        }
                        try
                        {
                            this.CdfUninstall(disposing);
                        }
                        catch (Exception ex)
                        {
                            TraceModules.System.TraceError(ex.ToString());
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(SyncRoot);
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Snapshot of the session replaced by a takeover, restored when a later callback arrives
        /// with a zero logger handle.
        /// </summary>
        private sealed class Session
        {
            public ulong Handle;

            public TraceCategoryIds CategoryFilter;

            public int EtwLevel;

            public int EtwFlag;
        }

        /// <summary>
        /// Process-wide; read by CdfUninstall when it is called from Uninstall.
        /// </summary>
        public static bool IgnoreReferenceCountDuringUninstall
        {
            get
            {
                return s_ignoreReferenceCountDuringUninstall;
            }
            set
            {
                s_ignoreReferenceCountDuringUninstall = value;
            }
        }

        /// <summary>
        /// Process-wide; while false, Dispose never removes the module key.
        /// </summary>
        public static bool AutoUninstallEnabled
        {
            get
            {
                return s_autoUninstallEnabled;
            }
            set
            {
                s_autoUninstallEnabled = value;
            }
        }

        /// <summary>
        /// ReleaseHandle returns true only when LocalFree returns null, its success result; the
        /// base class treats 0 and -1 as invalid, so such a handle is never freed.
        /// </summary>
        [SecurityCritical]
        internal sealed class SafeLocalAllocHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public static SafeLocalAllocHandle InvalidHandle
            {
                get { return new SafeLocalAllocHandle(IntPtr.Zero); } 
            }

            /// <summary>
            /// The parameterless constructor lets the interop marshaler create the handle returned
            /// by LocalAlloc.
            /// </summary>
            private SafeLocalAllocHandle() : base(true) 
            {
            }

            public SafeLocalAllocHandle(nint handle)
                : base(true)
            {
                this.SetHandle(handle);
            }

            [SecurityCritical]
            protected override bool ReleaseHandle()
            {
                return (NativeMethods.LocalFree(this.handle) == (IntPtr.Zero));
            }
        }

        public static bool DefaultAllowSessionTakeover
        {
            get
            {
                return true;
            }
        }

        public static bool AllowSessionTakeover
        {
            get
            {
                return s_allowSessionTakeover;
            }
            set
            {
                s_allowSessionTakeover = value;
            }
        }

        /// <summary>
        /// TryParse accepts true or false case-insensitively; a missing or unparsable setting
        /// leaves the default of true.
        /// </summary>
        static CdfProvider()
        {
            bool value;

            if (bool.TryParse(
                ConfigurationManager.AppSettings["Cdf.AllowSessionTakeOver"],
                out value))
            {
                CdfProvider.s_allowSessionTakeover = value;
            }
        }

        /// <summary>
        /// Reads and writes a DWORD flag under the Tracing key; a missing key or value, or any
        /// registry error, reads as false, and write errors are only logged.
        /// </summary>
        internal static bool IsCdfNetUseDbgPrintEnabled
        {
            get
            {
                try
                {
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(CdfRegTracing))
                    {
                        if (regKey != null)
                        {
                            if ((int)regKey.GetValue(CdfNetUseDbgPrint, 0) != 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceModules.System.TraceError(ex.ToString());
                }
                return false;
            }
            set
            {
                try
                {
                    using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(CdfRegTracing))
                    {
                        if (regKey != null)
                        {
                            regKey.SetValue(CdfNetUseDbgPrint, (bool)value ? 1 : 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceModules.System.TraceError(ex.ToString());
                }
            }
        }
    }
}
