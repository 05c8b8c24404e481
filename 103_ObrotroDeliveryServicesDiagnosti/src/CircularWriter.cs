using System;
using System.IO;
using System.Security;
using System.Text;
using Obrotro.DeliveryServices.CoreUtilities; //to access the obrotro registry

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    /// A synchronous text writer instance that keep the user configured number of snapshot files with last
    /// event data. The events are defined as the "&lt;E2ETraceEvent&gt;." pattern of the xml text written.
    /// </summary>
    public class CircularWriter : TextWriter
    {
       
            #region Constants

            /// <summary>
            /// Registry value under the platform key that holds the install root, which the trace
            /// folder is placed under.
            /// </summary>
            private const string InstallDirectoryKey = "InstallDir";
            /// <summary>
            /// Endpath for tracing
            /// </summary>
            private const string TracingPath = @"Admin\trace\";

         /// <summary>
         /// The file name(s) extension.
         /// </summary>
            private const string TraceFileExt = ".svclog";

            /// <summary>
            /// The encoding to use. Constructed without a preamble marker.
            /// </summary>
            private readonly Encoding encoding = new UTF8Encoding(false);

            /// <summary>
            /// Optional override of the default trace directory location.
            /// </summary>
            private static readonly string OverrideTraceDirectory;
        #endregion

        /// <summary>
        /// Utility to mange the file events into a logical event.
        /// </summary>
        private readonly EventConsumer eventConsumer;

        /// <summary>
        /// The absolute path to the folder where to store the tracing files.
        /// </summary>
        private readonly String traceDirectory;

        /// <summary>
        /// Base name for all trace files logically associated with this instance.
        /// </summary>
        private readonly String traceFileBase;

        /// <summary>
        /// Array of fixed file paths this instance manages according to the product defaults or user additional configuration
        /// settings.
        /// </summary>
        private string[] FilePaths;

        /// <summary>
        /// The writer instance that will actually be writing the client xml events. This instance reference is constantly
        /// being overwritten as the active file context.
        /// </summary>
        private StreamWriter CurrentWriter;

        /// <summary>
        /// Amount of actual data written to  the current file, as disk space can be allocated more than the actual events
        /// has been written to the current file
        /// </summary>
        private long DataWritten;

        /// <summary>
        /// The current file index into FilePaths. This index is updated as the writer moves to the next file. This instance
        /// member is also use as an indication if the Initialize should be called.
        /// </summary>
        private int CurrentFileIndex;

        /// <summary>
        /// Indicates if the instance has been initialized with maximum file size and file count.
        /// </summary>
        private bool initialized;

        #region Public Properties

        /// <summary>
        /// The maximum size of a file before it will be closed and the new one opened.
        /// </summary>
        public long MaxFileSize { get; private set; }

        /// <summary>
        /// The number of files this instance maintains.
        /// </summary>
        public int FileCount { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a circular text whitter instance that will create and manage the number of physical files indicated by
        /// the initialize passed as an argument.
        /// </summary>
        /// <param name="baseFileName">Baes of the file names to use or to remove the extension.</param>
        public CircularWriter(string baseFileName)
        {
            // Dont' assume defult file settings until initilized by calling Initialize
            this.initialized = false;

            try
            {
                this.eventConsumer = new EventConsumer();

                //Each SF service will invoke a new filewriter
                this.traceDirectory = GetTraceDirectory();
                this.traceFileBase = Path.GetFileNameWithoutExtension(baseFileName);
                // This is a placeholder until Initialize sets the real byte limit. Before that,
                // Write drops every event because initialized is false.
                this.MaxFileSize = 1000;
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Initializes the trace file according to the  base path, and maximum size and file count.
        /// </summary>
        /// <param name="maxFileSize">The maximum file size in bytes this instance will accept before moving to the next
        /// file circularly.</param>
        /// <param name="fileCount">The numebr of files this instance needs to maintain.</param>
        public void Initialize(long maxFileSize, int fileCount)
        {
            // FilePaths and the open file cannot be safely rebuilt while writing, so a second call
            // is refused.
            if (initialized)
            {
                throw new InvalidOperationException("CircularWriter: An attempt was made to initialize an already initialized instance.");
            }

            try
            {
                this.MaxFileSize = maxFileSize;
                this.FileCount = fileCount;
                // The path list is fixed for the life of the writer. A fileCount of 0 would leave
                // no file to open and nothing would ever be written.
                this.FilePaths = new string[fileCount];

                // Add the file index as 3 digits to each file
                for (int index = 0; index < fileCount; index++)
                {
                    // For example, base "StoreFrontServices" with index 7 gives
                    // StoreFrontServices007.svclog.
                    this.FilePaths[index] = Path.Combine(this.traceDirectory, this.traceFileBase + index.ToString("D3") + TraceFileExt);
                }

                // We are starting always with  index 0
                this.CurrentFileIndex = 0;

                // An attempt is made to open the first file. If it fails we should try the next one.
                OpenInitialFile();
                // initialized is set only if a file actually opened. If every open failed, the
                // writer stays uninitialized and drops all events.
                this.initialized = true;
            }
            catch (Exception )
            {
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets to tracing to the next file available, or if at the last file the next one configured. file.
        /// </summary>
        /// <remarks>
        /// As an artifact of the native implementation to ease file utilities to collect files, every file is truncated when
        /// this method is invoked.
        /// </remarks> 
        public void NextFile()
        {
            try
            {
                // Closing first releases the current file before the index moves on. With one
                // file, the same file is reopened.
                Close();

                // Next index in a circular pattern.
                CurrentFileIndex = (CurrentFileIndex + 1) % FileCount;
                // FileMode.Create truncates, so reaching a file again in the rotation wipes its
                // older events.
                OpenCurrentFile();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Determine if a change of file has to happen.
        /// </summary>
        public bool IsNextFileRequired
        {
            get
            {
                // The size check is made only after a whole event has been written, so a file can
                // go over MaxFileSize by up to one event.
                return this.DataWritten >= this.MaxFileSize;
            }
        }

        #endregion

        #region Overridden Base Method

        /// <summary>
        /// Clears all buffers for the current writer and causes any buffered data to be written to the underlying device.
        /// </summary>
        public override void Flush()
        { 
        }

        /// <summary>
        /// Accepts characters as a stream, using the the event consumer to supper physcial writing of xml events.
        /// </summary>
        /// <param name="value">The chraacter in the input stream</param>
        public override void Write(char value)
        {
            try
            {
                // Characters are held back until a complete </E2ETraceEvent> has arrived, so an
                // event is never split across two files.
                var consumedValue = this.eventConsumer.Add(value);
                if (this.initialized && consumedValue != null)
                {
                    CurrentWriter.Write(consumedValue);
                    CurrentWriter.Flush();
                    // This counts characters, not encoded bytes, so the file on disk can be bigger
                    // than DataWritten when non-ASCII text is written.
                    this.DataWritten += consumedValue.Length;

                    if (IsNextFileRequired)
                    {
                        NextFile();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the encoding in which the output is written.
        /// </summary>
        public override System.Text.Encoding Encoding
        {
            get { return this.encoding; }
        }

        /// <summary>
        /// Releases all resources used by the current writer object.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (null != this.CurrentWriter)
                {
                    // Stream writers owns the stream. There is no need to close the stream explicatly
                    this.CurrentWriter.Close();
                    this.CurrentWriter = null;
                }
            }
            catch 
            {
                // Dont' try to throw a diagnostic event from here
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the currently indicated file.
        /// </summary>
        /// <exception cref="IOException">If an I/O error occurs.</exception>
        private void OpenCurrentFile()
        {
            // Create both makes new files and truncates existing ones.
            var fileStream = new FileStream(this.FilePaths[this.CurrentFileIndex], FileMode.Create);
            this.CurrentWriter = new StreamWriter(fileStream, this.encoding);
            this.DataWritten = 0;
        }

        /// <summary>
        /// Tries to open the first file. If a file does not open switch to the next one. if a file is not openable and these
        /// are no more files to try an IOException will be thrown.
        /// </summary>
        /// <exception cref="IOException">If an I/O error occurs.</exception>
        private void OpenInitialFile()
        {
            // Tries each file once in circular order, starting from CurrentFileIndex. If the file
            // is locked, the next one is tried, and only the last failure is rethrown.
            for (int tryCount = 1; tryCount <= this.FileCount; tryCount++)
            {
                try
                {
                    OpenCurrentFile();
                }
                catch (IOException)
                {
                    // exception if last possible file
                    if (tryCount == this.FileCount)
                    {
                        throw;
                    }

                    // Move to next file in the circular sequence
                    this.CurrentFileIndex = (this.CurrentFileIndex + 1) % this.FileCount;
                    continue;
                }

                break;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Calculates the directory where tracing is and should happen. This method takes into account the different
        /// installation styles we have stilized the product for.
        /// </summary>
        /// <returns>The Diretory where logging or tracing files are concentrated usually.</returns>
        private static string GetTraceDirectory()
        {
            // Override path check first and only return if it exists
            if (OverrideTraceDirectory != null)
            {
                return OverrideTraceDirectory;
            }

            string traceDirectory = null;
            using (var platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                if (null != platformKey)
                {
                    string baseInstallDir = StoreFrontRegistry.GetProperty(platformKey, InstallDirectoryKey) as string;
                    if (null != baseInstallDir)
                    {
                        // The trace folder is <InstallDir>\Admin\trace\.
                        traceDirectory = Path.Combine(baseInstallDir, TracingPath);
                    }
                }
            }
            if (string.IsNullOrEmpty(traceDirectory))
            {
                // Used when the registry has no usable install directory.
                traceDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }

            return traceDirectory;
        }
        #endregion
    }
}
