using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Obrotro.DeliveryServices.Framework.FileBased.Helpers
{
    /// <summary>
    /// Holds a byte-range lock over the whole file until it is disposed.
    /// </summary>
    public class FileLock : IDisposable
    {
        // time scale defaults
        private const int DefaultTimeoutMs = 5000; // total time=5s
        /// <summary>
        /// With the defaults, 5000 / 100 gives 50 retries after the first attempt, so 51 tries and
        /// about 5 s of sleeping.
        /// </summary>
        private const int DefaultRetryMs = 100; // time between retires=100ms
        private const int MinimumTimePeriodMs = 10; // smallest unit of time allowed

        /// <summary>
        /// Holds the file under lock.
        /// </summary>
        private readonly FileStream file;

        /// <summary>
        /// Holds the length of the file for unlocking
        /// </summary>
        private readonly long length;

        /// <summary>
        /// Constructs and applies a lock to the file referenced within the supplied file stream.
        /// </summary>
        /// <param name="file">the file to be locked.</param>
        public FileLock(FileStream file)
        {
            this.file = file;
            // The length is taken at lock time and reused on unlock, because Unlock must match the
            // locked range exactly.
            file.Lock(0, file.Length);
            this.length = file.Length;
        }

        /// <summary>
        /// Releases the lock on the file.
        /// </summary>
        public void Dispose()
        {
            if (this.file != null)
            {
                this.file.Unlock(0, this.length);
            }

        }

        /// <summary>
        /// Locks a file using the default settings.
        /// </summary>
        /// <param name="file">the file to lock.</param>
        /// <returns>a FileLock instance.</returns>
        public static FileLock GetFileLock(FileStream file)
        {
            return GetFileLock(file, DefaultTimeoutMs, DefaultRetryMs);
        }

        /// <summary>
        /// Locks a file with a custom timeout.
        /// </summary>
        /// <param name="file">the file to lock.</param>
        /// <param name="timeoutMs">the maximum time in ms to wait for a lock.</param>
        /// <returns>a FileLock instance.</returns>
        public static FileLock GetFileLock(FileStream file, int timeoutMs)
        {
            return GetFileLock(file, timeoutMs, DefaultRetryMs);
        }

        /// <summary>
        /// Locks a file with a custom timeout and retry time.
        /// </summary>
        /// <param name="file">the file to lock.</param>
        /// <param name="timeoutMs">the maximum time in ms to wait for a lock.</param>
        /// <param name="retryTimeMs">the time between retries within timeoutMs.</param>
        /// <returns>a FileLock instance.</returns>
        public static FileLock GetFileLock(FileStream file, int timeoutMs, int retryTimeMs)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Both limits must be above 10 ms and the retry interval must not exceed the timeout,
            // so at least one retry is always made.
            if (timeoutMs <= MinimumTimePeriodMs)
            {
                throw new ArgumentOutOfRangeException("timeoutMs");
            }
            if (retryTimeMs <= MinimumTimePeriodMs || retryTimeMs > timeoutMs)
            {
                throw new ArgumentOutOfRangeException("retryTimeMs");
            }

            Exception exception = null;

            // pre-compute the number of retries
            int tries = Math.Max(timeoutMs / retryTimeMs, 0);
            Trace.WriteLine("Try and get lock on file '" + file.Name + "' count=" + tries);
            // The loop bound is inclusive, so the number of attempts is tries + 1; for example
            // 1000 / 300 gives 3 retries and 4 attempts.
            for (var retry = 0; retry <= tries; retry++) // Watch for off by one errors ensure try sufficient times
            {
                if (retry > 0)
                {
                    // Sleeps only between attempts, so the first attempt is immediate.
                    Thread.Sleep(retryTimeMs);
                }

                // try and place a lock on the file for it's entire length
                try
                {
                    return new FileLock(file);
                }
                catch (IOException e)
                {
                    Trace.WriteLine(String.Format("Failed to get lock on file '{0}': {1}", file.Name, e));
                    exception = e;
                }
            }

            // The last IOException is rethrown; the generic exception is only a guard for the case
            // where no attempt recorded an error.
            throw exception ?? new Exception("Failed to obtain lock on file: " + file.Name);
        }
    }
}
