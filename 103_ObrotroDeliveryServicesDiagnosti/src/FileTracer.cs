/*
 * Records trace output to a file for one session bounded by StartTrace and EndTrace. StartTrace
 * chooses a file name not already on disk, creates the file, and attaches a
 * TextWriterTraceListener both to Trace.Listeners and through TracerManager. It then writes a
 * start timestamp under the category. EndTrace writes an end timestamp, flushes, detaches the
 * listener from TracerManager and closes it. Errors in either step are written to the trace
 * instead of thrown.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.Diagnostics
{
    public class FileTracer
    {
        private TextWriterTraceListener fileTraceListener;
        private string filePath;
        /// <summary>
        /// Used as the category of both timestamp lines; null or empty input falls back to
        /// "&lt;Unknown&gt;".
        /// </summary>
        private readonly string category = "<Unknown>";

        public FileTracer(string path, string category)
        {
            this.category = (!string.IsNullOrEmpty(category)) ? category : "<Unknown>";
            this.filePath = path;
        }

        public void StartTrace()
        {
            try
            {
                // With a null path nothing is created, and EndTrace only writes to the other
                // listeners.
                if (filePath != null)
                {
                    // If the file exists and it is found into the root folder of the repository, increment the number so that the following file
                    // will have a number + 1 extension
                    if (File.Exists(filePath))
                    {
                        string extension = Path.GetExtension(filePath);
                        string pathWithoutExtension = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
                        int actualIndex = 1;
                        // Example: if "logs\run.txt" and "logs\run.1.txt" exist, the loop stops at
                        // 2 and the file becomes "logs\run.2.txt".
                        while (File.Exists(string.Format("{0}.{1}{2}", pathWithoutExtension, actualIndex, extension)))
                        {
                            actualIndex++;
                        }

                        filePath = string.Format("{0}.{1}{2}", pathWithoutExtension, actualIndex, extension);
                    }

                    Stream stream = File.Create(filePath);
                    // The listener writes into this stream, and closing the listener in EndTrace
                    // closes it.
                    fileTraceListener = new TextWriterTraceListener(stream);
                    Trace.Listeners.Add(fileTraceListener);
                    TracerManager.AttachTraceListener(fileTraceListener);

                    DateTime now = CoreUtilities.SystemTime.Now;
                    Trace.WriteLine(now.ToLongDateString() + " " + now.ToLongTimeString(), category);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("StartTrace failed: {0}", exception.Message);
                Trace.WriteLine(exception.StackTrace);
            }
        }

        public void EndTrace()
        {
            try
            {
                DateTime now = CoreUtilities.SystemTime.Now;
                Trace.WriteLine("Ended at " + now.ToLongDateString() + " " + now.ToLongTimeString(), category);
                // Flushes every trace listener before detaching, so buffered lines reach the file
                // before it is closed.
                Trace.Flush();

                if (fileTraceListener != null)
                {
                    TracerManager.DetachTraceListener(fileTraceListener);
                    fileTraceListener.Flush();
                    fileTraceListener.Close();
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(String.Format("EndTrace error: {0}", exception.Message));
                Trace.WriteLine(exception.StackTrace);
            }
        }
    }
}
