using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics
{
    [Localizable(false)]
    [LoggingConstantsClass()]
    public class DirectoryClaimLogger
	{
        [LoggingCategory("Delegated Directory Claim Factory")]
        public static readonly short DelegatedDirectoryClaimFactoryCategory = 0x640; //1600
        public static readonly short FactoryThrewExceptionErrorCode = 1;
        public static readonly short DirectorySearchCorruptedStateErrorCode = 2;

        ///<summary>
        /// The following error occurred during creating a directory claim for user &lt;user security identifier&gt;: 
        /// &lt;CustomerExceptionInfo&gt;
        ///</summary>
        public static void FactoryThrewException(string userSecurityIdentifier, Exception exception)
        {
            // The trace always gets the fixed, unlocalised "<unknown>" marker for a null or empty
            // identifier, while the event log below uses the localised Unknown resource instead.
            var userSecurityIdentifierTitle = string.IsNullOrEmpty(userSecurityIdentifier) ? "<unknown>" : userSecurityIdentifier;

            DirectoryClaimTracer.Tracer.WriteError(string.Format("The following error occurred during creating a directory claim for user with security identifier: {0}\r\n{1}",
                userSecurityIdentifierTitle, exception));

            // The exception is passed both as an argument and, for the trace, formatted into the
            // text; the event log message holds the localised format filled with the identifier
            // and the exception's message.
            Logger.LogMessage(FactoryThrewExceptionErrorCode, DelegatedDirectoryClaimFactoryCategory, MessageType.Error, exception,
                string.Format(Properties.Resources.ClaimCreationExceptionFormat,
                    string.IsNullOrEmpty(userSecurityIdentifier) ? Properties.Resources.Unknown : userSecurityIdentifier, exception.Message));
        }

        ///<summary>
        /// The following error occurred during a directory search: 
        /// &lt;CustomerExceptionInfo&gt;
        ///</summary>
        public static void DirectorySearchThrewCorruptedStateException(AccessViolationException avException)
        {
            DirectoryClaimTracer.Tracer.WriteError(string.Format("The following error occurred during a directory search: {0}",
                avException));

            Logger.LogMessage(DirectorySearchCorruptedStateErrorCode, DelegatedDirectoryClaimFactoryCategory, MessageType.Error, avException, Properties.Resources.DirectorySearchCorruptedState);
        }
	}
}
