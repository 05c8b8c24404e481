/*
 * Writes formatted trace lines as UTF-8 text to a rolling log file named from a base path, a
 * timestamp and an extension. InitializeProvider reads the settings, resolves the folder and base
 * name, and creates an optional named mutex. It then calls StartNewFile under that mutex to pick
 * or create the current file and delete the oldest archives beyond the trail count. Every trace
 * call ends in Write, which appends one line and starts a new file once the stream reaches the
 * size limit. A named semaphore lets only one holder truncate the shared file when append mode is
 * off.
 */
#define TRACE

using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.Diagnostics.Tracing
{
    public class LogFileProvider : CtxTraceListener, ITraceProvider, ITraceProviderInfo, IHaveInMemoryTracingRecordWriter
    {
        protected const string ComponentNameAttribute = "componentName";
        protected const string AppendModeAttribute = "appendMode";
        protected const string SizeLimitAttribute = "sizeLimit";
        protected const string TrailCountAttribute = "trailCount";
        protected const string BaseFilenameAttribute = "baseFilename";
        protected const string ProcessSafeAttribute = "processSafe";
        /// <summary>
        /// Computed once per process and used as the source column by every Trace* method.
        /// </summary>
        protected static readonly string s_processId = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
        protected static readonly Encoding s_encoding = Encoding.UTF8;

        private const bool DefaultAppendMode = true;
        /// <summary>
        /// 100 MB, that is 104,857,600 bytes.
        /// </summary>
        private const long DefaultSizeLimit = 100 * 1024 * 1024;
        /// <summary>
        /// Equals long.MaxValue minus one and marks "no size limit". With it, StartNewFile skips
        /// rolling and archive deletion and uses a single file name without a timestamp.
        /// </summary>
        private const long MaxSizeLimit = 9223372036854775806;
        private const int DefaulTrailCount = 2;

        /// <summary>
        /// When false, the next file start truncates the file instead of appending, unless another
        /// holder already owns the blank semaphore.
        /// </summary>
        protected bool m_appendMode = DefaultAppendMode;
        protected long m_sizeLimit = DefaultSizeLimit;
        /// <summary>
        /// Number of timestamped files kept in the folder, counting the current one when a new file
        /// is started.
        /// </summary>
        protected int m_trailCount = DefaulTrailCount;

        /// <summary>
        /// Resolved once, when the field is initialized, against the current directory at that
        /// moment.
        /// </summary>
        private string m_folderPath = DefaultFolderPath;
        private string m_baseFileName;
        protected string m_componentName;

        /// <summary>
        /// The currently open log file; null between closing one file and opening the next, and
        /// after Dispose.
        /// </summary>
        protected FileStream m_stream;
        /// <summary>
        /// Named mutex shared by every process that logs to the same folder and base name; null
        /// when the processSafe setting is false.
        /// </summary>
        protected Mutex m_writeMutex;
        /// <summary>
        /// Named semaphore with a single count; whoever takes it may truncate the shared file, and
        /// the count is held until Dispose releases it.
        /// </summary>
        private Semaphore m_blankSemaphore;
        /// <summary>
        /// Extension used to find archived files; null means archives share FileExtension.
        /// </summary>
        private string m_archiveExtension;

        public LogFileProvider()
        {
        }

        public LogFileProvider(string name) : base(name)
        {
        }

        #region ========================================= ITraceProvider Members ==========================================
        /// <summary>
        /// Each Trace* method passes the component name and this process id as the source, so the
        /// line takes the four-column form in Write.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            Write(m_componentName, s_processId, TraceCategory.Verbose, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            // A null format provider makes string.Format use the current culture.
            Write(m_componentName, s_processId, TraceCategory.Verbose, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            Write(m_componentName, s_processId, TraceCategory.Information, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            Write(m_componentName, s_processId, TraceCategory.Information, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            Write(m_componentName, s_processId, TraceCategory.Warning, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            Write(m_componentName, s_processId, TraceCategory.Warning, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            Write(m_componentName, s_processId, TraceCategory.Error, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            Write(m_componentName, s_processId, TraceCategory.Error, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([CallerMemberName] string message = "")
        {
            Write(m_componentName, s_processId, TraceCategory.EntryExit, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            Write(m_componentName, s_processId, TraceCategory.EntryExit, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            Write(m_componentName, s_processId, TraceCategory.Performance, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            Write(m_componentName, s_processId, TraceCategory.Performance, string.Format(null, format, args));
        }
        #endregion ==================================== ITraceProvider Members ==========================================


        /// <summary>
        /// Each call returns a new writer; dispose it to put back the provider's module name.
        /// </summary>
        public virtual IInMemoryTracingRecordWriter GetRecordWriter()
        {
            return new InMemoryTracingRecordWriter(this);
        }

        /// <summary>
        /// Reports thread safety only when the write mutex exists, because Write serializes on that
        /// mutex and not on SyncRoot.
        /// </summary>
        public override bool IsThreadSafe
        {
            get { return m_writeMutex != null; }
        }

        /// <summary>
        /// Writes buffered records through the provider, temporarily taking each record's module
        /// name. It restores the saved name on Dispose.
        /// </summary>
        private sealed class InMemoryTracingRecordWriter : IInMemoryTracingRecordWriter, IDisposable
        {
            private LogFileProvider m_provider;
            private string m_moduleName;

            public InMemoryTracingRecordWriter(LogFileProvider provider)
            {
                m_provider = provider;
                // Saved at construction so Dispose can restore it after WriteRecord has
                // overwritten it.
                m_moduleName = m_provider.m_moduleName;
            }

            public void WriteRecord(InMemoryTracingRecord traceRecord)
            {
                // Passing null for the component name makes Write print this module name in a
                // single column instead of source and component.
                m_provider.m_moduleName = traceRecord.Provider.ModuleName;
                m_provider.Write(null, null, traceRecord.Category, traceRecord.Args == null ? traceRecord.Message : string.Format(null, traceRecord.Message, traceRecord.Args));
            }

            public void Dispose()
            {
                m_provider.m_moduleName = m_moduleName;
            }
        }


        #region ============================================= Accessors ===============================================
        public string FolderPath
        {
            get { return m_folderPath; }
        }

        public string BaseFileNameWithoutExtension
        {
            get { return m_baseFileName; }
        }

        public string BaseFileName
        {
            get { return m_baseFileName + FileExtension; }
        }

        public string BaseFilePathName
        {
            // For example, folder C:\App\Logs, base name trace and extension .log give
            // C:\App\Logs\trace.log, the name used when there is no size limit.
            get { return Path.Combine(m_folderPath, m_baseFileName) + FileExtension; }
        }

        protected virtual string DefaultFileExtension
        {
            get { return ".log"; }
        }

        public string FileExtension { get; protected set; }

        public int TrailCount
        {
            get { return m_trailCount; }
            // Lowering the count deletes archives at once. After a case-insensitive sort, the
            // oldest come first because the timestamp runs from year down to second. The loop
            // deletes indexes length−count down to 0, which leaves count−1 files. For example, 5
            // files with a count of 2 delete indexes 3, 2, 1 and 0 and keep only the newest. With
            // fewer files than count−1, the start index is zero or less and nothing is deleted.
            // Delete failures are logged and skipped.
            set
            {
                if (m_trailCount == value) return;
                if (value < 0) throw new ArgumentOutOfRangeException("value", "TrailCount cannot be negative");
                m_trailCount = value;
                string fileExtension = ArchiveExtension ?? FileExtension;
                // Matches names such as trace.2024-01-31.13.05.09.log, and also the longer form
                // with milliseconds made when names collide.
                string[] oldFiles = Directory.GetFiles(m_folderPath, m_baseFileName + ".????-??-??.??.??.*" + fileExtension, SearchOption.TopDirectoryOnly);
                if (oldFiles.Length > 0)
                {
                    Array.Sort(oldFiles, StringComparer.CurrentCultureIgnoreCase);
                    for (int i = 1 + oldFiles.Length - m_trailCount; i-- > 0; )
                    {
                        try { File.Delete(oldFiles[i]); }
                        catch (Exception exception) { TraceModules.System.TraceError(exception.ToString()); }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the archived files sorted oldest first, in the same order the deletion loops
        /// rely on.
        /// </summary>
        public string[] GetArchiveFiles()
        {
            string fileExtension = ArchiveExtension ?? FileExtension;
            var filenames = Directory.GetFiles(m_folderPath, m_baseFileName + ".????-??-??.??.??.*" + fileExtension, SearchOption.TopDirectoryOnly);
            Array.Sort(filenames, StringComparer.CurrentCultureIgnoreCase);
            return filenames;
        }

        /// <summary>
        /// Fits the trail count to free disk space. The average archive size is measured, excluding
        /// the current file. If no bytes are found, defaultAvgSize is used, or the size limit when
        /// that is 0. A zero total also avoids dividing by a zero count. The space check runs only
        /// for a folder path that starts with a drive letter such as C:, and otherwise returns
        /// false.
        /// </summary>
        public bool CheckAvailableFreeSpace(long defaultAvgSize = 0, long diskSpaceSlack = 0)
        {
            // Calculate avg log file size so far
            var files = GetArchiveFiles();
            int count = 0;
            long totalSize = 0;
            foreach (var file in files)
            {
                // Disregard the current one
                if (FilePathName != file)
                {
                    var fi = new FileInfo(file);
                    totalSize += fi.Length;
                    count++;
                }
            }
            long avg;
            if (totalSize == 0)
            {
                if (defaultAvgSize == 0)
                    defaultAvgSize = m_sizeLimit;
                avg = defaultAvgSize;
            }
            else
                avg = totalSize / count;

            // Calculate free space, in bytes
            if (FolderPath.Length >= 2 && FolderPath[1] == ':')
            {
                // DriveInfo accepts the single drive letter taken from the path.
                string drive = new string(FolderPath[0], 1);
                var di = new DriveInfo(drive);

                // Space needed to hold a full trail of average-sized files.
                long needSpace = TrailCount * avg;

                // 1. Check current disk space
                if (diskSpaceSlack == 0)
                    diskSpaceSlack = 1 * 1024 * 1024;
                // Counts existing archives as space that could be reclaimed and reserves two size
                // limits for the file being written. Example: limit 100 MB, average 100 MB, 300 MB
                // of archives, 50 MB free gives 50 + 300 − 200 = 150 MB.
                long freeSpace = di.AvailableFreeSpace + totalSize - 2 * m_sizeLimit;
                if (freeSpace < needSpace)
                {
                    // Continuing the example, 150 / 100 − 1 = 0. A negative result means not even
                    // the current file fits, and it is reported as a disk-full IOException
                    // carrying 112.
                    var possibleTrail = (int)(freeSpace / avg) - 1;    // At lease reserve 1 for the current one
                    if (possibleTrail < 0)
                        throw new IOException("There is not enough space on the disk.", 112 /* ERROR_DISK_FULL */);
                    // Goes through the TrailCount setter, which deletes the surplus archives right
                    // away.
                    TrailCount = possibleTrail;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null or empty clears the value so searches fall back to FileExtension. Any other value
        /// gets a leading dot, so "zip" becomes ".zip".
        /// </summary>
        public string ArchiveExtension
        {
            get { return m_archiveExtension; }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    m_archiveExtension = null;
                }
                else
                {
                    if (!value.StartsWith(".", StringComparison.Ordinal))
                        value = '.' + value;
                    m_archiveExtension = value;
                }
            }
        }

        /// <summary>
        /// Full path of the file being written; it is set by StartNewFile and reused by OpenFile
        /// when CloseAndReopen reopens.
        /// </summary>
        public string FilePathName { get; private set; }

        public string ComponentName
        {
            get { return m_componentName; }
        }
        #endregion ============================================================================================================

        /// <summary>
        /// Settings keys this listener accepts; InitializeProvider reads the same keys through its
        /// setting getter.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return new string[] { EnabledAttribute, ComponentNameAttribute, AppendModeAttribute, SizeLimitAttribute, TrailCountAttribute, BaseFilenameAttribute, ProcessSafeAttribute };
        }

        /// <summary>
        /// Applies the settings in order: component name, append mode, size limit, trail count,
        /// base file name, then process safety. It opens the first file last. Errors while opening
        /// are logged and the provider is still returned.
        /// </summary>
        protected internal override CtxTraceListener InitializeProvider(SettingGetter settingGetter, bool isListener)
        {
            base.InitializeProvider(settingGetter, isListener);

            SettingGetterContext defaultContext = new SettingGetterContext() { Provider = this };

            string componentName = settingGetter(defaultContext, ComponentNameAttribute);
            if (componentName != null)
            {
                // The placeholders {ProcessId} and {AppDomain} are expanded so several processes
                // or domains can tell their lines apart.
                componentName = componentName.Replace("{ProcessId}", s_processId);
                componentName = componentName.Replace("{AppDomain}", AppDomain.CurrentDomain.FriendlyName);
                m_componentName = componentName;
            }

            string appendMode = settingGetter(defaultContext, AppendModeAttribute);
            // TryParse sets the out value to false when it fails, so an unreadable value turns
            // append mode off.
            if (appendMode != null)
                Boolean.TryParse(appendMode, out m_appendMode);

            string sizeLimit = settingGetter(defaultContext, SizeLimitAttribute);
            if (sizeLimit != null)
            {
                int sizeLimitInMB;
                // The value is in megabytes and is widened to long before multiplying, so 4096
                // gives 4,294,967,296 bytes without int overflow. A value of 0 or an unreadable
                // one gives MaxSizeLimit, meaning no rolling.
                if (Int32.TryParse(sizeLimit, out sizeLimitInMB) && sizeLimitInMB != 0)
                    m_sizeLimit = (long)sizeLimitInMB * 1024 * 1024;
                else
                    m_sizeLimit = MaxSizeLimit;
            }

            string trailCount = settingGetter(defaultContext, TrailCountAttribute);
            if (trailCount != null)
                Int32.TryParse(trailCount, out m_trailCount);

            string baseFileName = settingGetter(defaultContext, BaseFilenameAttribute);
            if (baseFileName != null)
            {
                // The extension comes from the configured name, so "trace.txt" writes .txt files;
                // a name without one gets DefaultFileExtension.
                FileExtension = Path.GetExtension(baseFileName);
                if (string.IsNullOrEmpty(FileExtension))
                    FileExtension = DefaultFileExtension;
                else if (!FileExtension.StartsWith(".", StringComparison.Ordinal))
                    FileExtension = '.' + FileExtension;

                // The expanded, rooted path without its extension is split into the folder and the
                // base name. An empty folder part keeps the default folder.
                var baseFilePath = ProcessBaseFileName(baseFileName);
                m_baseFileName = Path.GetFileName(baseFilePath);
                var folderPath = Path.GetDirectoryName(baseFilePath);
                if (!string.IsNullOrEmpty(folderPath))
                    m_folderPath = folderPath;
            }
            else if (string.IsNullOrEmpty(m_baseFileName))
            {
                FileExtension = DefaultFileExtension;
                // With no setting and no earlier base name, the listener's Name becomes the base
                // name inside the default folder.
                m_baseFileName = Name;
            }

            // Process-safe writing is on unless the setting says otherwise. An unreadable value
            // turns it off, because TryParse writes false.
            bool processSafe = true;
            string processSafeValStr = settingGetter(defaultContext, ProcessSafeAttribute);
            if (processSafeValStr != null)
            {
                Boolean.TryParse(processSafeValStr, out processSafe);
            }

            // Double-checked creation under SyncRoot, so repeated initialization on several
            // threads creates only one mutex handle.
            if (processSafe && m_writeMutex == null)
            {
                lock (SyncRoot)
                {
                    if (m_writeMutex == null)
                    {
                        // The name is built from the full folder path and base name, so every
                        // process logging to the same files opens the same mutex.
                        var writeMutex = OpenOrCreateMutex(BuildObjectName(Path.Combine(Path.GetFullPath(m_folderPath), m_baseFileName), "WriteMutex"));
                        Interlocked.Exchange(ref m_writeMutex, writeMutex);
                    }
                }
            }

            // The mutex is held while the file is chosen, so two processes starting together do
            // not both delete archives or both create a file.
            try
            {
                if (m_writeMutex != null)
                    m_writeMutex.WaitOne();
                StartNewFile(true);
            }
            catch (Exception exception)
            {
                TraceModules.System.TraceError(exception.ToString());
            }
            finally
            {
                if (m_writeMutex != null)
                    m_writeMutex.ReleaseMutex();
            }
            return this;
        }

        /// <summary>
        /// Expands {ModuleName}, {ComponentName}, {ProcessFolder}, {ProcessName},
        /// {ProcessNameWithoutExtension}, {ProcessId} and {AppDomain} in the configured name. It
        /// then strips the extension and makes the path absolute.
        /// </summary>
        private unsafe string ProcessBaseFileName(string baseFileName)
        {
            var proc = Process.GetCurrentProcess();
            var module = proc.MainModule;
            baseFileName = baseFileName.Replace("{ModuleName}", m_moduleName);
            baseFileName = baseFileName.Replace("{ComponentName}", m_componentName);
            baseFileName = baseFileName.Replace("{ProcessFolder}", Path.GetDirectoryName(module.FileName));
            baseFileName = baseFileName.Replace("{ProcessName}", module.ModuleName);
            baseFileName = baseFileName.Replace("{ProcessNameWithoutExtension}", Path.GetFileNameWithoutExtension(module.ModuleName));
            baseFileName = baseFileName.Replace("{ProcessId}", proc.Id.ToString(CultureInfo.InvariantCulture));
            if (baseFileName.Contains("{AppDomain}"))
            {
                string appDomainName = AppDomain.CurrentDomain.FriendlyName;
                // Only the keys matter: ':' and every invalid path character are replaced by '_',
                // so a domain named "My:Domain" becomes "My_Domain".
                var charMap = new Dictionary<char, bool>();
                charMap.Add(':', false);
                foreach (var ch in (Path.GetInvalidPathChars()))
                    charMap.Add(ch, true);
                fixed (char* pChar = appDomainName)
                {
                    for (int ii = appDomainName.Length - 1; ii >= 0; --ii)
                        if (charMap.ContainsKey(pChar[ii]))
                            pChar[ii] = '_';
                }
                baseFileName = baseFileName.Replace("{AppDomain}", appDomainName);
            }

            // Removes the extension so later code can put the timestamp between the name and the
            // extension.
            if (baseFileName.EndsWith(FileExtension, StringComparison.OrdinalIgnoreCase))
                baseFileName = baseFileName.Substring(0, baseFileName.Length - FileExtension.Length);
            // A relative name is resolved against the folder of the process executable, not the
            // current directory.
            if (!Path.IsPathRooted(baseFileName))
                baseFileName = Path.Combine(Path.GetDirectoryName(module.FileName), baseFileName);

            return baseFileName;
        }

        /// <summary>
        /// Returns the current file path of the first LogFileProvider in the collection, or null
        /// when there is none.
        /// </summary>
        public static string GetLogFile(TraceListenerCollection listeners)
        {
            if (listeners == null) throw new ArgumentNullException("listeners");
            foreach (TraceListener listener in listeners)
            {
                LogFileProvider logFileProvider = listener as LogFileProvider;
                if (logFileProvider != null)
                {
                    return logFileProvider.FilePathName;
                }
            }
            return null;
        }

        /// <summary>
        /// Blanks only the first LogFileProvider found and reports whether one existed.
        /// </summary>
        public static bool TryBlankLogFile(TraceListenerCollection listeners)
        {
            if (listeners == null) throw new ArgumentNullException("listeners");
            foreach (TraceListener listener in listeners)
            {
                LogFileProvider logFileProvider = listener as LogFileProvider;
                if (logFileProvider != null)
                {
                    logFileProvider.Blank();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// sizeLimit is in megabytes, the same as the configuration attribute. Component name and
        /// process safety are not passed, so the getter returns null for them and process-safe
        /// writing stays on.
        /// </summary>
        public static LogFileProvider Create(
            string name,
            string baseFileName = default,
            bool? appendMode = default,
            int? sizeLimit = default,
            int? trailCount = default)
        {
            //If the config distributor has initialized the listener, pass that back:
            CtxTraceListener curListener = null;
            // A listener already registered under this name is returned as is, and the other
            // arguments are ignored.
            if (CtxTraceListener.LookupInstance(name, out curListener))
                return (LogFileProvider)curListener;

            //Otherwise, construct a default instance
            LogFileProvider instance = new LogFileProvider(name);
            // Serves only the four keys below, compared without case; any other key gets null so
            // its default is kept.
            SettingGetter settingGetter = (obj, key) =>
            {
                if (BaseFilenameAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return baseFileName;
                }
                else if (AppendModeAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    if (!appendMode.HasValue) return null;
                    return appendMode.Value.ToString();
                }
                else if (SizeLimitAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    if (!sizeLimit.HasValue) return null;
                    return sizeLimit.Value.ToString(CultureInfo.InvariantCulture);
                }
                else if (TrailCountAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    if (!trailCount.HasValue) return null;
                    return trailCount.Value.ToString(CultureInfo.InvariantCulture);
                }
                return null;
            };
            // Runs the same initialization as a configured listener, so the file is opened before
            // Create returns.
            instance.InitializeProvider(settingGetter, false);
            return instance;
        }

        public event EventHandler<EventArgs> ArchiveFile;

        /// <summary>
        /// The handler list is copied to a local first, so a handler removed on another thread
        /// between the check and the call causes no null call.
        /// </summary>
        protected virtual void OnArchiveFile()
        {
            EventHandler<EventArgs> ev = ArchiveFile;
            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closes the current stream, then chooses the next file. When rolling is on, it raises
        /// ArchiveFile, deletes the oldest files beyond the trail count and either reuses the
        /// newest file (at start-up only) or creates a timestamped one. Returns whether the opened
        /// file was empty.
        /// </summary>
        protected virtual bool StartNewFile(bool isInit)
        {
            lock (SyncRoot)
            {
                // Clearing the field under SyncRoot before closing means no other path can reach a
                // closed stream through m_stream.
                FileStream oldStream = Interlocked.Exchange(ref m_stream, null);
                if (oldStream != null) oldStream.Close();
            }
            bool newFile = false;
            try
            {
                Directory.CreateDirectory(m_folderPath);
                // Without a size limit there is no archiving: the single file base+extension is
                // always used.
                if (m_sizeLimit != LogFileProvider.MaxSizeLimit)
                {
                    // Delete old files
                    try
                    {
                        // Handlers run before the folder is listed, so files they remove or rename
                        // are not counted.
                        OnArchiveFile();
                    }
                    catch (Exception exception)
                    {
                        TraceModules.System.TraceError(exception.ToString());
                    }

                    var fileExtension = ArchiveExtension ?? FileExtension;
                    string[] oldFiles = Directory.GetFiles(m_folderPath, m_baseFileName + ".????-??-??.??.??.*" + fileExtension, SearchOption.TopDirectoryOnly);
                    if (FilePathName != null)
                    {
                        // The current file may not match the archive pattern, for example when
                        // ArchiveExtension differs, so it is added to make sure it counts toward
                        // the trail.
                        if (Array.FindLastIndex(oldFiles, (file) => FilePathName.Equals(file, StringComparison.OrdinalIgnoreCase)) == -1)
                        {
                            int oldLen = oldFiles.Length;
                            Array.Resize(ref oldFiles, oldLen + 1);
                            oldFiles[oldLen] = FilePathName;
                        }
                    }
                    // Cleared so that, unless the init branch reuses a file, a new name is always
                    // made below.
                    FilePathName = null;
                    if (oldFiles.Length > 0)
                    {
                        Array.Sort(oldFiles, StringComparer.CurrentCultureIgnoreCase);
                        // At start-up count files are kept; otherwise one fewer is kept, to make
                        // room for the file about to be created. Example: 4 files and a count of 2
                        // delete 3 when rolling, or 2 at start-up.
                        int trail = oldFiles.Length - m_trailCount;
                        if (!isInit) ++trail;
                        for (int ii = 0; ii < trail; ++ii)
                        {
                            try { File.Delete(oldFiles[ii]); }
                            catch (Exception exception)
                            {
                                TraceModules.System.TraceError(exception.ToString());
                            }
                        }
                        // At start-up the newest surviving file is reused if it is still below the
                        // size limit, so a restart keeps appending to it.
                        if (isInit)
                        {
                            // Trying to reuse the last one if it is still not full
                            string lastOne = oldFiles[oldFiles.Length - 1];
                            FileInfo fileInfo = new FileInfo(lastOne);
                            if (fileInfo.Exists && fileInfo.Length < m_sizeLimit)
                                FilePathName = lastOne;
                        }
                    }
                    if (FilePathName == null)
                    {
                        string timeStamp = m_sizeLimit != LogFileProvider.MaxSizeLimit ? DateTime.Now.ToString(".yyyy-MM-dd.HH.mm.ss", CultureInfo.InvariantCulture) : String.Empty;
                        FilePathName = Path.Combine(m_folderPath, m_baseFileName) + timeStamp + FileExtension;
                        // Another process or a quick roll may already own that name, so
                        // milliseconds are added and the name is tried again until it is free.
                        while (File.Exists(FilePathName))
                        {
                            timeStamp = m_sizeLimit != LogFileProvider.MaxSizeLimit ? DateTime.Now.ToString(".yyyy-MM-dd.HH.mm.ss.fff", CultureInfo.InvariantCulture) : String.Empty;
                            FilePathName = Path.Combine(m_folderPath, m_baseFileName) + timeStamp + FileExtension;
                        }
                    }
                }
                else
                    FilePathName = Path.Combine(m_folderPath, m_baseFileName) + FileExtension;

                // Only the first holder of the blank semaphore truncates the file. Any later
                // starter finds the count taken, switches to append mode and drops its handle.
                if (!m_appendMode)
                {
                    var sem = GetBlankSemaphore();
                    if (!sem.WaitOne(0))
                    {
                        m_appendMode = true;
                        DisposeBlankSemaphore();
                    }
                }
            }
            finally
            {
                // The file is opened in finally, so a failure while choosing or deleting files
                // still leaves a stream open on FilePathName.
                newFile = OpenFile();
            }
            return newFile;
        }

        /// <summary>
        /// Opens FilePathName, writes the UTF-8 byte order mark when the file is empty, and
        /// installs the stream as current.
        /// </summary>
        private bool OpenFile()
        {
            // Create truncates an existing file; OpenOrCreate keeps its contents.
            var fileMode = m_appendMode ? FileMode.OpenOrCreate : FileMode.Create;
            // ReadWrite sharing lets other processes and readers open the same file at once; the
            // buffer is 16 KB.
            var stream = new FileStream(FilePathName, fileMode, FileAccess.Write, FileShare.ReadWrite, 4096 * 4, FileOptions.SequentialScan);
            // An empty file is treated as new, so a reused non-empty file gets no second preamble.
            bool isNewFile = stream.Length == 0;
            if (isNewFile)
            {
                byte[] preamble = s_encoding.GetPreamble();
                stream.Write(preamble, 0, preamble.Length);
            }
            m_stream = stream;
            return isNewFile;
        }

        /// <summary>
        /// Closes the file and runs the action while SyncRoot is held. If the action returns true,
        /// the same path is reopened; otherwise, or if reopening fails, a new file is started.
        /// Returns whether the same file was reopened.
        /// </summary>
        public bool CloseAndReopen(CloseAndReopenAction action)
        {
            if (action == null) throw new ArgumentNullException("action");
            lock (SyncRoot)
            {
                // Throws when no file is open, for example after Dispose.
                if (m_stream == null) throw new ObjectDisposedException(this.GetType().FullName, "File is already closed");
                bool openFlag = false;
                try
                {
                    FileStream oldStream = Interlocked.Exchange(ref m_stream, null);
                    if (oldStream != null) oldStream.Close();
                    // If the action throws, the finally block still starts a new file before the
                    // exception propagates.
                    openFlag = action();
                }
                finally
                {
                    if (openFlag)
                    {
                        try { OpenFile(); }
                        catch (Exception exception)
                        {
                            TraceModules.System.TraceError(exception.ToString());
                            openFlag = false;
                            StartNewFile(false);
                        }
                    }
                    else
                    {
                        StartNewFile(false);
                    }
                }
                return openFlag;
            }
        }

        /// <summary>
        /// Entry point for the listener base; makes sure initialization has run before writing.
        /// </summary>
        public override void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            InitializeListenerIfNeeded();
            Write(m_componentName, source, traceCategory, message);
        }

        /// <summary>
        /// Builds one line and writes it under the write mutex when there is one. Disk-full errors
        /// go to HandleIOException, and other failures are logged rather than thrown. The finally
        /// block flushes and releases the mutex, so other processes see complete lines.
        /// </summary>
        public void Write(string componentName, string source, TraceCategory traceCategory, string message)
        {
            try
            {
                // With a component name the line reads "[time] [source] [component] [category]
                // message". With null it reads "[time] [module] [category] message". Example:
                // "[2024/01/31 13:05:09.1234567] [4321] [Svc] [Error] failed".
                StringBuilder sb = new StringBuilder("[");
                sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fffffff", CultureInfo.CurrentCulture));
                sb.Append("] [");
                if (componentName != null)
                {
                    sb.Append(source);
                    sb.Append("] [");
                    sb.Append(componentName);
                }
                else
                {
                    sb.Append(m_moduleName);
                }
                sb.Append("] [");
                sb.Append(traceCategory.Name);
                sb.Append("] ");
                sb.Append(message);
                sb.Append(Environment.NewLine);

                // The text is encoded before the mutex is taken, keeping the time the mutex is
                // held short.
                byte[] output = s_encoding.GetBytes(sb.ToString());
                if (m_writeMutex != null)
                {
                    m_writeMutex.WaitOne();
                    // Other processes may have appended since the last write, so the position is
                    // moved to the current end of the file.
                    m_stream.Seek(0, SeekOrigin.End);
                }
                // The size is checked after writing, so a file can grow past the limit by one line
                // before the next file starts.
                m_stream.Write(output, 0, output.Length);

                // If the log file exceeds the size limit, start another one
                if (m_stream.Length >= m_sizeLimit)
                    StartNewFile(false);
            }
            catch (IOException ioException)
            {
                // Disk-full errors that HandleIOException accepts are not logged again.
                if (!HandleIOException(ioException))
                {
                    TraceModules.System.TraceError(ioException.ToString());
                }
            }
            catch (Exception exception)
            {
                TraceModules.System.TraceError(exception.ToString());
            }
            finally
            {
                if (m_writeMutex != null)
                {
                    try
                    {
                        m_stream.Flush();
                    }
                    catch (Exception exception)
                    {
                        TraceModules.System.TraceError(exception.ToString());
                    }
                    try
                    {
                        m_writeMutex.ReleaseMutex();
                    }
                    catch (Exception exception)
                    {
                        TraceModules.System.TraceError(exception.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Handles only disk full, code 112 in the low 16 bits of HResult. It shrinks the trail to
        /// fit free space and returns true; any other IOException returns false.
        /// </summary>
        protected bool HandleIOException(IOException ioException)
        {
            // User can choose to handle one particular kind of IO exception: inadequate space due to disk size
            if (ioException != null)
            {
                var hresult = ioException.HResult;
                // Keeps the Win32 error code; for example, 0x80070070 gives 0x70, which is 112.
                var errcode = hresult & 0x0000ffff;
                switch (errcode)
                {
                    // For disk size-related IOException, set the TrailCount to a smaller value to try to reclaim space
                    case 112:   // ERROR_DISK_FULL
                        if (CheckAvailableFreeSpace())
                        {
                            TraceModules.System.TraceWarning("CdfCaptureService.ArchiverThread - Lowered TrailCount to: {0}", TrailCount);
                        }

                        // Returns true even when no change was needed or the path has no drive
                        // letter. An IOException thrown by CheckAvailableFreeSpace escapes to
                        // Write's general handler.
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Failures, including having no stream, are logged rather than thrown.
        /// </summary>
        public override void Flush()
        {
            try
            {
                InitializeListenerIfNeeded();
                m_stream.Flush();
            }
            catch (Exception exception)
            {
                TraceModules.System.TraceError(exception.ToString());
            }
        }

        /// <summary>
        /// Truncates the shared log once. The semaphore is taken without waiting; on success the
        /// file is restarted with append mode switched off, and the previous mode is put back
        /// afterwards. The count stays taken until Dispose.
        /// </summary>
        public void Blank()
        {
            var sem = GetBlankSemaphore();
            if (sem.WaitOne(0))
            {
                InitializeListenerIfNeeded();
                var oldAppendValue = m_appendMode;
                m_appendMode = false;
                StartNewFile(false);
                m_appendMode = oldAppendValue;
                return;
            }
            // Another holder already blanked the file, so this instance only drops its handle.
            DisposeBlankSemaphore();
        }

        /// <summary>
        /// Creates the semaphore lazily with double-checked locking, using the same name-building
        /// as the write mutex with a different suffix.
        /// </summary>
        private Semaphore GetBlankSemaphore()
        {
            if (m_blankSemaphore == null)
            {
                lock (SyncRoot)
                {
                    if (m_blankSemaphore == null)
                    {
                        string objectName = BuildObjectName(Path.Combine(Path.GetFullPath(m_folderPath), m_baseFileName), "BlankSemaphore");
                        TraceModules.System.TraceVerbose(objectName);
                        var sem = OpenOrCreateSemaphore(objectName);
                        Interlocked.Exchange(ref m_blankSemaphore, sem);
                    }
                }
            }
            return m_blankSemaphore;
        }

        /// <summary>
        /// Opens the semaphore if another process created it; otherwise creates it with one free
        /// count, out of a maximum of one.
        /// </summary>
        private static Semaphore OpenOrCreateSemaphore(string semaphoreName)
        {
            // Modify and Synchronize are the rights needed to wait on and release the semaphore.
            const SemaphoreRights SemaphoreRightsAll = SemaphoreRights.Modify | SemaphoreRights.Synchronize;

            try
            {
                return Semaphore.OpenExisting(semaphoreName, SemaphoreRightsAll);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // The Everyone group gets those rights, so processes running under other accounts
                // can open the same object.
                var semaphoreSecurity = new SemaphoreSecurity();
                var semaphoreEveryone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var ntAccountEveryone = semaphoreEveryone.Translate(typeof(NTAccount));
                semaphoreSecurity.AddAccessRule(new SemaphoreAccessRule(ntAccountEveryone, SemaphoreRightsAll, AccessControlType.Allow));
                bool createdNew;

                return new Semaphore(1, 1, semaphoreName, out createdNew, semaphoreSecurity);
            }
        }

        /// <summary>
        /// Same open-or-create pattern as the semaphore, for the write mutex; it is created
        /// unowned.
        /// </summary>
        private static Mutex OpenOrCreateMutex(string mutexName)
        {
            const MutexRights MutexRightsAll = MutexRights.Modify | MutexRights.Synchronize;
            try
            {
                return Mutex.OpenExisting(mutexName, MutexRightsAll);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                var mutexSecurity = new MutexSecurity();
                var mutexEveryone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                var ntAccountEveryone = mutexEveryone.Translate(typeof(NTAccount));
                mutexSecurity.AddAccessRule(new MutexAccessRule(ntAccountEveryone, MutexRightsAll, AccessControlType.Allow));
                bool createdNew;

                // Initially unowned, so the first WaitOne by any process succeeds.
                return new Mutex(false, mutexName, out createdNew, mutexSecurity);
            }
        }

        /// <summary>
        /// Turns a path into a kernel object name. Windows reserves backslash in object names, so
        /// each one becomes '/', and ":" plus the suffix is appended. For example, C:\Logs\trace
        /// with WriteMutex gives "C:/Logs/trace:WriteMutex".
        /// </summary>
        private static string BuildObjectName(string filePathName, string objectSuffix)
        {
            var sb = new StringBuilder(filePathName, filePathName.Length + 1 + objectSuffix.Length);
            for (int ii = filePathName.Length - 1; ii >= 0; --ii)
            {
                if (sb[ii] == '\\') sb[ii] = '/';
            }

            sb.Append(':');
            sb.Append(objectSuffix);
            return sb.ToString();
        }

        /// <summary>
        /// Under SyncRoot, and only once, closes the stream, the mutex and the blank semaphore,
        /// logging any failure, before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (SyncRoot)
                {
                    if (!IsDisposed)
                    {
                        try
                        {
                            var stream = Interlocked.Exchange(ref m_stream, null);
                            if (stream != null)
                                stream.Close();
                        }
                        catch (Exception exception)
                        {
                            TraceModules.System.TraceError(exception.ToString());
                        }

                        try
                        {
                            // Swaps the field with null and returns the previous handle, so the
                            // handle is closed only once.
                            var mutex = Interlocked.CompareExchange(ref m_writeMutex, null, m_writeMutex);
                            if (mutex != null)
                                mutex.Close();
                        }
                        catch (Exception exception)
                        {
                            TraceModules.System.TraceError(exception.ToString());
                        }

                        // Releases the blank count so another process can later take it and
                        // truncate the file.
                        DisposeBlankSemaphore(release: true);
                    }
                }
            }
            base.Dispose(disposing);
        }

        private void DisposeBlankSemaphore(bool release = false)
        {
            try
            {
                // Clears the field and returns the old handle in one step.
                var sem = Interlocked.CompareExchange(ref m_blankSemaphore, null, m_blankSemaphore);
                if (sem != null)
                {
                    if (release)
                        sem.Release();
                    sem.Close();
                }
            }
            catch (Exception exception)
            {
                TraceModules.System.TraceError(exception.ToString());
            }
        }

        /// <summary>
        /// Logs folder under the current directory, made absolute when read.
        /// </summary>
        private static string DefaultFolderPath
        {
            get { return Path.GetFullPath(@".\Logs"); }
        }

        #region ================================================ Installer ============================================
        /// <summary>
        /// Grants Everyone read, write, append, delete and attribute rights on the log folder, so
        /// processes under other accounts can share the files.
        /// </summary>
        protected internal override void Install(IInstallerLogger logger)
        {
            base.Install(logger);
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var ntAccount = (NTAccount)sid.Translate(typeof(NTAccount));
            var accessRule = new FileSystemAccessRule(ntAccount, System.Security.AccessControl.FileSystemRights.ReadData | System.Security.AccessControl.FileSystemRights.WriteData | System.Security.AccessControl.FileSystemRights.AppendData | System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes | System.Security.AccessControl.FileSystemRights.ReadAttributes | System.Security.AccessControl.FileSystemRights.Delete | System.Security.AccessControl.FileSystemRights.ReadPermissions, AccessControlType.Allow);
            // CreateDirectory returns the existing directory when it is already there, so
            // installing twice still works.
            var di = Directory.CreateDirectory(m_folderPath);
            DirectorySecurity ds = di.GetAccessControl();
            ds.AddAccessRule(accessRule);
            di.SetAccessControl(ds);
        }

        protected internal override void Uninstall(IInstallerLogger logger)
        {
            base.Uninstall(logger);
            DeleteAllLogFiles();
        }

        /// <summary>
        /// Disposes first to close the file handle, then deletes the timestamped files and tries to
        /// remove the folder. Each failure is logged and skipped.
        /// </summary>
        private void DeleteAllLogFiles()
        {
            Dispose(true);
            // The search uses FileExtension, not ArchiveExtension, and matches only timestamped
            // names.
            string[] oldFiles = Directory.GetFiles(m_folderPath, m_baseFileName + ".????-??-??.??.??.*" + FileExtension, SearchOption.TopDirectoryOnly);
            for (int i = 0; i < oldFiles.Length; ++i)
            {
                try { File.Delete(oldFiles[i]); }
                catch (Exception exception)
                {
                    TraceModules.System.TraceError(exception.ToString());
                }
            }
            // Directory.Delete without recursion fails when other files remain; that failure is
            // only logged.
            try { Directory.Delete(m_folderPath); }
            catch (Exception exception)
            {
                TraceModules.System.TraceError(exception.ToString());
            }
        }
        #endregion ================================================ Installer ============================================
    }
}
