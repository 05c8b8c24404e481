using System;
using System.IO;
using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Diagnostics
{
    /// <summary>
    /// Tells a file held by another process or handle from other IO failures.
    /// </summary>
    public static class DiagnosticsUtils
    {
        private const int ErrorSharingViolation = 32;
        private const int ErrorLockViolation = 33;

        /// <summary>
        /// Gives the in-use error for a sharing or lock violation on <paramref name="path"/>, and
        /// null for any other IOException.
        /// </summary>
        public static Exception GetLockingException(string path, IOException exception, string message)
        {
            var error = exception.HResult & 0xFFFF;
            if (error != ErrorSharingViolation && error != ErrorLockViolation)
            {
                return null;
            }

            return new CannotGetExclusiveAccessException(message, exception) { FileName = path };
        }
    }
}
