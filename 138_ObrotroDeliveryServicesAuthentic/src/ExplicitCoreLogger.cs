/*
 * Defines the Explicit Authentication Common log category (1002) and five warning codes, each
 * paired with an internal static method that writes its warning through Logger.LogMessage with
 * text formatted from resources. Most of these methods first write a matching warning to
 * TraceHelper.Tracer, while LocalSidLookupEmptyWarning only logs.
 * UnableToObtainPasswordExpiryWarning is the only one that passes an exception to the logger; the
 * others pass null.
 */
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Attributes;
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Class responsible for providing all message functionality for the Explicit Core subsystem.
    /// 
    /// DO NOT CALL THIS CLASS FROM A SUBSYSTEM OUTSIDE OF THE EXPLICIT SPACE. 
    /// PLEASE USE THE ExplicitCoreMessages and the ExplicitCoreLogger methods from this subsystem.
    /// </summary>
    [LoggingConstantsClass]
    internal class ExplicitCoreLogger
    {
        [LoggingCategory("Explicit Authentication Common")]
        public static readonly short ExplicitCoreCategory = 1002;

        /// <summary>
        /// Each warning below pairs one of the codes 1 through 5 with ExplicitCoreCategory.
        /// </summary>
        public static readonly short EmptyLocalSidLookupWarningCode = 0x01;

        /// <summary>
        /// user is formatted into the LocalLookupReturnedNoSids resource text, and nothing is
        /// traced.
        /// </summary>
        internal static void LocalSidLookupEmptyWarning(string user)
        {
            Logger.LogMessage(
                EmptyLocalSidLookupWarningCode,
                ExplicitCoreCategory,
                MessageType.Warning,
                null,
                string.Format(Properties.Resources.LocalLookupReturnedNoSids, user));
        }

        public static readonly short FailedToLookUpPasswordRestrictionsWarningCode = 0x02;

        /// <summary>
        /// errorCode is the value returned by NetUserModalsGet, as the trace text says, and it
        /// appears in both the trace and the logged message.
        /// </summary>
        internal static void ErrorLookingUpPasswordRestrictions(int errorCode)
        {
            TraceHelper.Tracer.WriteWarning(string.Format("Failed to determine password restrictions. NetUserModalsGet() " + 
                                                          "returned: {0}", errorCode));

            Logger.LogMessage(
                FailedToLookUpPasswordRestrictionsWarningCode,
                ExplicitCoreCategory,
                MessageType.Warning,
                null,
                string.Format(Properties.Resources.FailedToLookupPasswordRestrictionsFormat, errorCode));
        }

        public static readonly short FailedToAcquireUpgradeableLockWarningCode = 0x003;

        /// <summary>
        /// Takes no arguments, so the trace text and the logged text are fixed strings.
        /// </summary>
        internal static void FailedToAcquireUpgradeableLock()
        {
            TraceHelper.Tracer.WriteWarning("Failed to acquire an upgradeable lock");

            Logger.LogMessage(
                FailedToAcquireUpgradeableLockWarningCode,
                ExplicitCoreCategory,
                MessageType.Warning,
                null,
                Properties.Resources.FailedToAcquireUpgradeableLock);
        }

        public static readonly short FailedToUpgradeToWriteLockWarningCode = 0x004;

        /// <summary>
        /// Same shape as FailedToAcquireUpgradeableLock, with its own code 4 and its own resource
        /// text.
        /// </summary>
        internal static void FailedToUpgradeLock()
        {
            TraceHelper.Tracer.WriteWarning("Failed to upgrade to a write lock");

            Logger.LogMessage(
                FailedToUpgradeToWriteLockWarningCode,
                ExplicitCoreCategory,
                MessageType.Warning,
                null,
                Properties.Resources.FailedToUpgradeToWriteLock);
        }

        public static readonly short UnableToObtainExpiryInfoWarningCode = 0x005;

        /// <summary>
        /// A null UserInfo is tolerated: &lt;unknown&gt; replaces the username in the trace and in
        /// the log message, and the exception is traced in full and passed to the logger.
        /// </summary>
        internal static void UnableToObtainPasswordExpiryWarning(
            Exception ex,
            Security.Authentication.UserInfo UserInfo)
        {
            TraceHelper.Tracer.WriteWarning(string.Format("Warning unable to obtain password expiry information for user: {0}",
                UserInfo != null ? UserInfo.Username : "<unknown>"));
            TraceHelper.Tracer.WriteWarning(string.Format("Exception was: {0}", ex));

            Logger.LogMessage(
                UnableToObtainExpiryInfoWarningCode,
                ExplicitCoreCategory,
                MessageType.Warning,
                ex,
                string.Format(
                    Properties.Resources.UnableToObtainExpiryInfoFormat,
                    UserInfo != null ? UserInfo.Username : "<unknown>"));
        }
    }
}
