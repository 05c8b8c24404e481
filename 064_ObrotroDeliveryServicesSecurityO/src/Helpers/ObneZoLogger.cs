using System;

namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Security.ObneZo.Properties;

    /// <summary>
    /// Logger for the Obrotro Authentication area.
    /// </summary>
    [LoggingConstantsClass]
    public static class ObneZoLogger
    {
        #region SourceCodes

        /// <summary>
        /// Represents the source code for the authentication not possible source code.
        /// </summary>
        /// <remarks>
        /// This source code cannot change as it is logged and referenced in SCOM.
        /// </remarks>
        internal const Int16 AuthenticationNotPossibleSourceCode = 1;

        /// <summary>
        /// This LogMessage signature accepts a Inner <see cref="Exception" /> which will be included in the log output if provided.
        /// </summary>
        /// <param name="exception"> The inner exception that explains as to why the Obrotro authentication is not possible.</param>
        public static void LogAuthenticationNotPossible(Exception exception)
        {
            Logger.LogMessage(
                AuthenticationNotPossibleSourceCode,
                Category,
                MessageType.Information,
                exception,
                Resources.AuthenticationNotPossible);
        }
        #endregion

        #region Logging Categories
        /// <summary>
        /// The category for the Obrotro Authentication logger.
        /// </summary>
        [LoggingCategory("Obrotro Authentication")]
        public static readonly Int16 Category = 5;
        #endregion
    }
}
