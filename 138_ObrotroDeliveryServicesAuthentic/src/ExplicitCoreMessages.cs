/*
 * Holds resource keys for Explicit Core messages, each formed as ExplicitCore: followed by a name;
 * several names mirror AuthenticationStatus values, for example BlankUserName is
 * ExplicitCore:FailedBlankUsername.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Class responsible for providing all error messages for the Explicit Core subsystem.
    /// </summary>
    public class ExplicitCoreMessages
    {
        public static readonly String BaseName = "ExplicitCore";
        /// <summary>
        /// Static field initializers run in textual order, so BaseName must stay above this line;
        /// otherwise ResourceBundle would be built from null, become just ":", and every key below
        /// would lose its prefix.
        /// </summary>
        public static readonly String ResourceBundle = BaseName + ":";

        public static readonly String NoFarmsResponded = ResourceBundle + "NoFarmsResponded";
        public static readonly String AuthenticationFailure = ResourceBundle + "AuthenticationFailure";
        public static readonly String InvalidAuthenticationState = ResourceBundle + "InvalidAuthenticationState";
        public static readonly String ChangePasswordFailed = ResourceBundle + "ChangePasswordFailed";
        public static readonly String Failed = ResourceBundle + "Failed";
        public static readonly String BlankUserName = ResourceBundle + "FailedBlankUsername";
        public static readonly String InvalidDomain = ResourceBundle + "FailedInvalidDomain";
        public static readonly String MissingDomain = ResourceBundle + "FailedMissingDomain";
        public static readonly String InvalidCredentialFormat = ResourceBundle + "FailedInvalidCredentialFormat";
        public static readonly String OldNotMeetComplexity = ResourceBundle + "FailedPasswordComplexity";
        public static readonly String NewNotMeetComplexity = ResourceBundle + "FailedNewPasswordComplexity";
    }
}
