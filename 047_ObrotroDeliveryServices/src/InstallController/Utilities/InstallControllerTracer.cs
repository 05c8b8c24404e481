namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Globalization;
    using System.IO;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
   
    /// <summary>
    /// Used to define the installcontroller tracecategory
    /// </summary>
    internal static class InstallControllerTracer
    {
        /// <summary>
        /// Returns a file tracer to trace the trace messages to file.
        /// </summary>
        /// <param name="filename">File name to which the tracer should log.</param>
        /// <param name="category">Category of the trace messages.</param>
        /// <param name="includeTime">Include or not the current time when generating the file name</param>
        /// <returns>A file tracer object.</returns>
        public static FileTracer GetFileTracer(string filename, string category, bool includeTime)
        {
            // Only null and empty names are rejected; a name made of whitespace still passes and
            // yields a path directly inside the logs folder.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }

            // Logs always go under Admin\logs of the framework install directory, so this throws a
            // NullReferenceException when the InstallDir registry value is missing.
            string traceLogFolder = Path.Combine(RegistryUtils.GetFrameworkInstallLocation(), @"Admin\logs\");
            string traceFile = Path.Combine(traceLogFolder, filename);

            // With a time stamp, "upgrade" at 14:05:09 on 3 March 2024 becomes
            // "upgrade_03-03-2024_14.05.09.log"; without one it is "upgrade.log", and the same
            // file is reused on every run.
            string tracerFilePath = includeTime
                                        ? string.Format(CultureInfo.InvariantCulture, "{0}_{1:dd-MM-yyyy_HH.mm.ss}.log", traceFile, SystemTime.Now)
                                        : string.Format(CultureInfo.InvariantCulture, "{0}.log", traceFile);

            var fileTracer = new FileTracer(tracerFilePath, category);
            // The tracer is already started when returned, so the caller owns it and must stop or
            // dispose it.
            fileTracer.StartTrace();
            return fileTracer;
        }

        /// <summary>
        /// Returns a file tracer to trace the trace messages to file.
        /// </summary>
        /// <param name="filename">File name to which the tracer should log.</param>
        /// <param name="category">Category of the trace messages.</param>
        /// <param name="includeTime">Include or not the current time when generating the file name</param>
        /// <returns>A file tracer wrapper object.</returns>
        public static FileTracerWrapper GetFileTracerWrapper(string filename, string category, bool includeTime)
        {
            // Same file naming and start behaviour as GetFileTracer; the wrapper only adds the
            // outer type.
            return new FileTracerWrapper(GetFileTracer(filename, category, includeTime));
        }
    }
}
