/*
 * Records the outcome of each Kerberos authentication attempt in two places: a trace line through
 * KerberosTracer and an entry through Logger. Both use category 1501, with code 1 for an attempt
 * and code 2 for an exception. A null or empty user or realm is written as "<unknown>" in both
 * outputs.
 */
namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server.Diagnostics
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
    using Obrotro.DeliveryServices.Kerberos.Delegated.Server.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Security.Authentication;

    using MessageType = Obrotro.DeliveryServices.Logging.Common.MessageType;

    [Localizable(false)]
    [LoggingConstantsClass]
    public class KerberosLogger
    {
        /// <summary>
        /// The category under which both message codes below are written.
        /// </summary>
        [LoggingCategory("Delegated Kerberos Authentication")]
        public static readonly short DelegatedKerberosCategory = 1501;

        public static readonly short AuthenticationAttemptInformationCode = 1;

        public static readonly short AuthenticationThrewExceptionErrorCode = 2;



        public static void AuthenticationAttempt(string userIdentifier, string realmIdentifier, AuthenticationResult result)
        {
            var userIdentifierString = String.IsNullOrEmpty(userIdentifier) ? "<unknown>" : userIdentifier;
            var realmIdentifierString = String.IsNullOrEmpty(realmIdentifier) ? "<unknown>" : realmIdentifier;
            // Successful results get an empty error code string. Failures get WindowsErrorCode
            // placed into the resource format string.
            var errorCodeString = result.IsSuccess() ? string.Empty : String.Format(Properties.Resources.WindowsErrorCodeFormat, result.WindowsErrorCode);
            // The trace line formats the raw error code with the invariant culture and leaves it
            // blank on success. It does not use the resource format.
            KerberosTracer.Tracer.WriteInformation(String.Format("An authentication attempt was made for user: {0}  with realm context {1} resulting in: {2} {3}", userIdentifierString, realmIdentifierString, result.AuthenticationStatus, result.IsSuccess() ? string.Empty : result.WindowsErrorCode.ToString(CultureInfo.InvariantCulture)));
            Logger.LogMessage(
                    AuthenticationAttemptInformationCode,
                    DelegatedKerberosCategory,
                    MessageType.Information,
                    null,
                    String.Format(
                        Properties.Resources.AuthenticationAttemptFormat,
                        userIdentifierString,
                        realmIdentifierString,
                        result.AuthenticationStatus,
                        errorCodeString));
        }

        /// <summary>
        /// The exception object goes to Logger as its own argument. The trace line embeds the
        /// exception's string form after a line break.
        /// </summary>
        public static void AuthenticationThrewException(string userIdentifier, string realmIdentifier, Exception exception)
        {
            var userIdentifierString = String.IsNullOrEmpty(userIdentifier) ? "<unknown>" : userIdentifier;
            var realmIdentifierString = String.IsNullOrEmpty(realmIdentifier) ? "<unknown>" : realmIdentifier;
            KerberosTracer.Tracer.WriteError(String.Format("The following error occurred during authentication for user: {0} in realm: {1}\r\n{2}", userIdentifierString, realmIdentifierString, exception));
            Logger.LogMessage(
                    AuthenticationThrewExceptionErrorCode,
                    DelegatedKerberosCategory,
                    MessageType.Error,
                    exception,
                    String.Format(
                        Properties.Resources.AuthenticationThrewExceptionFormat,
                        userIdentifierString,
                        realmIdentifierString
                        ));
        }
    }
}
