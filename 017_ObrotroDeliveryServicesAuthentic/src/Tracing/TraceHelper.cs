/*
 * Routes tracing for the Explicit JSON code through the core Explicit tracer and adds extension
 * methods that write verbose dumps of requests, authentication results and password-change
 * results. Each public method returns at once unless verbose tracing is on, and writes a note
 * instead of dereferencing a null argument. Passwords are reported only as present or absent,
 * never as their text. The result dumps gather lines in a StringBuilder, with shared helpers for
 * password and user info, and emit them as a single verbose entry.
 */
using Obrotro.DeliveryServices.Diagnostics;
namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Tracing
{
    public class TraceHelper
    {
        /// <summary>
        /// The getter fetches the core tracer on every access. TracingExtensionMethods keeps its
        /// own copy in a static field.
        /// </summary>
        public static Tracer Tracer { get { return Obrotro.DeliveryServices.Authentication.Explicit.Core.TraceHelper.Tracer; } }
    }

    /// <summary>
    /// Define helper extension methods for tracing out the Explicit JSON model.
    /// 
    /// It was necessary to define separate extension methods for different types rather than 
    /// define a generic one because the generic one will catch all cases including the case of 
    /// a base type being passed in for an objects instance of a derived type !
    /// </summary>
    public static class TracingExtensionMethods
    {
        /// <summary>
        /// Captured once when the type initialises, so later changes to the core tracer property
        /// are not seen here.
        /// </summary>
        static readonly Tracer Tracer = TraceHelper.Tracer;

        public static void TraceUsernamePasswordRequest(this Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model.UsernamePasswordRequest upr)
        {
            // Checking the verbose flag first means no formatting work is done when verbose
            // tracing is off.
            if (!Tracer.TraceVerbose) return;

            Tracer.WriteVerbose("TraceUsernamePasswordRequest with {0} UsernamePasswordRequest", upr == null ? "null" : "non null");
            if (upr == null) return;
            Tracer.WriteVerbose("Username: {0}", upr.Username);
            // Only whether a password exists is logged, so secrets never reach the trace output.
            Tracer.WriteVerbose("Password : {0}", upr.Password != null ? "not null" : "null");
        }

        public static void TraceChangePasswordRequest(this Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model.ChangePasswordRequest upr)
        {
            if (!Tracer.TraceVerbose) return;

            Tracer.WriteVerbose("TraceChangePasswordRequest with {0} ChangePasswordRequest", upr == null ? "null" : "non null");
            if (upr == null) return;
            Tracer.WriteVerbose("Username: {0}", upr.Username);
            Tracer.WriteVerbose("Password : {0}", upr.Password != null ? "not null" : "null");
            Tracer.WriteVerbose("NewPassword: {0}", upr.NewPassword != null ? "not null" : "null");
        }

       
        /// <summary>
        /// Writes the success flag, status and Windows error code, then password info and user
        /// info, all as one multi-line verbose entry.
        /// </summary>
        public static void TraceVerbose(this Security.Authentication.AuthenticationResult authResult)
        {
            if (!Tracer.TraceVerbose) return;

            if (authResult == null)
            {
                Tracer.WriteVerbose("AuthenticationResult::TraceVerbose AuthenticationResult is null");
                return;
            }

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("AuthenticationResult::TraceVerbose");
            sb.AppendLine("AuthenticationResult.IsSuccess is " + authResult.IsSuccess());
            sb.AppendLine("AuthenticationResult.AuthenticationStatus is " + authResult.AuthenticationStatus);
            sb.AppendLine("AuthenticationResult.WindowsErrorCode is " + authResult.WindowsErrorCode);
           
            // Both helpers append to the same builder, so their sections land in the one entry
            // written below.
            TraceUserPasswordInfo(sb, authResult.PasswordInfo);
            TraceUserInfo(sb, authResult.UserInfo);
            Tracer.WriteVerbose(sb.ToString());
        }

        /// <summary>
        /// Unlike the authentication dump, this one has no password-info section: it holds only
        /// status, success flag and user info.
        /// </summary>
        public static void TraceVerbose(this Authentication.Explicit.Interfaces.ChangePasswordResult changeResult)
        {
            if (!Tracer.TraceVerbose) return;

            if (changeResult == null)
            {
                Tracer.WriteVerbose("ChangePasswordResult::TraceVerbose ChangePasswordResult is null");
                return;
            }

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("ChangePasswordResult::TraceVerbose");
            sb.AppendLine(string.Format("ChangePasswordResult.ChangePasswordStatus is {0}", changeResult.ChangePasswordStatus));
            sb.AppendLine(string.Format("ChangePasswordResult.IsSuccess is {0}", changeResult.IsSuccess()));
            TraceUserInfo(sb, changeResult.UserInfo);
            Tracer.WriteVerbose(sb.ToString());
        }

        /// <summary>
        /// Stops early when PasswordInfo or its expiry warning is null. CanChangePassword is still
        /// reported when only the warning is missing.
        /// </summary>
        private static void TraceUserPasswordInfo(System.Text.StringBuilder sb, Security.Authentication.UserPasswordInfo passwordInfo)
        {
            if (passwordInfo == null)
            {
                sb.AppendLine("PasswordInfo is null");
                return;
            }

            sb.AppendLine(string.Format("PasswordInfo.CanChangePassword is {0} ", passwordInfo.CanChangePassword ));

            if (passwordInfo.PasswordExpiryWarning == null)
            {
                sb.AppendLine("PasswordInfo.PasswordExpiryWarning is null");
                return;
            }

            var pew = passwordInfo.PasswordExpiryWarning;

            sb.AppendLine(string.Format("PasswordInfo.PasswordExpiryWarning:  DaysUntilExpiry({0})" +
                                        " ShowExpiryNoticeBasedOnWindowsPolicy({1}) ExpiryTime({2})",
                                                            pew.DaysUntilExpiry,
                                                            pew.ShowExpiryNoticeBasedOnWindowsPolicy,
                                                            pew.ExpiryTime));
        }

        /// <summary>
        /// Reports identity, name-form flags, domain and expiry state. The password appears only as
        /// "set" or "null".
        /// </summary>
        private static void TraceUserInfo(System.Text.StringBuilder sb, Security.Authentication.UserInfo userInfo)
        {
            if (userInfo == null)
            {
                sb.AppendLine("UserInfo is null");
                return;
            }

            sb.AppendLine(string.Format("UserInfo.UserIdentity is {0} ", userInfo.UserIdentity));
            sb.AppendLine(string.Format("UserInfo.Username is {0} ", userInfo.Username));
            sb.AppendLine(string.Format("UserInfo.IsUserPrincipalName is {0} ", userInfo.IsUserPrincipalName));
            sb.AppendLine(string.Format("UserInfo.IsDomainUserName is {0} ", userInfo.IsDomainUserName));
            sb.AppendLine(string.Format("UserInfo.Domain is {0} ", userInfo.Domain));
            sb.AppendLine(string.Format("UserInfo.Password is {0} ", userInfo.Password != null ? "set" : "null"));
            sb.AppendLine(string.Format("UserInfo.PasswordExpired is {0} ", userInfo.PasswordExpired));
        }
    }
}
