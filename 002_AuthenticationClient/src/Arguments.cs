/*
 * Turns command-line switches of the form prefix-colon-value into a settings object and decides
 * whether those settings are enough to attempt authentication. Parse runs one private lookup per
 * switch. Each lookup takes the first argument starting with its prefix, ignoring case, and
 * returns the text after the prefix, or null when the switch is absent or has no value. Callers
 * check IsValid before using the values.
 */
namespace AuthenticationClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class Arguments
    {
        private const string AuthenticationTypeSwitch = "-a:";
        private const string UserSwitch = "-u:";
        private const string PasswordSwitch = "-p:";
        private const string ClientRealmSwitch = "-r:";
        private const string CertificatePathSwitch = "-c:";
        /// <summary>
        /// Matched case-insensitively against the -a: value. Any other value, or no -a: switch at
        /// all, selects explicit authentication.
        /// </summary>
        private const string KerberosAuthenticationType = "Kerberos";

        public AuthenticationType AuthenticationType
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string ClientRealm
        {
            get;
            set;
        }

        public string CertificatePath
        {
            get;
            set;
        }

        /// <summary>
        /// For Kerberos, a user name or a certificate file that exists is enough. Otherwise both a
        /// user and a non-null password are needed, and a bare "-p:" yields null, so an empty
        /// password never passes. Example: "-a:kerberos -c:missing.cer" with no -u: is invalid
        /// because File.Exists returns false.
        /// </summary>
        public bool IsValid()
        {
            if (this.AuthenticationType == AuthenticationType.kerberos)
            {
                return !string.IsNullOrEmpty(this.User) || (!string.IsNullOrEmpty(this.CertificatePath) && File.Exists(this.CertificatePath));
            }

            return !string.IsNullOrEmpty(this.User) && this.Password != null;
        }

        [System.ComponentModel.Localizable(false)]
        public static Arguments Parse(string[] args)
        {
            // An empty or null array throws instead of producing an invalid object, so the usage
            // text is not reached in that case.
            if (args == null || args.Length == 0)
            {
                throw new ArgumentOutOfRangeException("args");
            }

            var arguments = new Arguments
            {
                AuthenticationType = GetAuthenticationType(args),
                User = GetUser(args),
                Password = GetPassword(args),
                CertificatePath = GetCertificatePath(args),
                ClientRealm = GetRealm(args)
            };
            return arguments;
        }

        private static AuthenticationType GetAuthenticationType(IEnumerable<string> args)
        {
            // FirstOrDefault means the first occurrence wins, so "-a:kerberos -a:explicit" selects
            // Kerberos.
            string authenticationTypeArg = args.FirstOrDefault(arg => arg.StartsWith(AuthenticationTypeSwitch, StringComparison.OrdinalIgnoreCase));
            // The length check sends a bare "-a:" to the explicit default.
            if (authenticationTypeArg != null && authenticationTypeArg.Length > AuthenticationTypeSwitch.Length)
            {
                string authenticationType = authenticationTypeArg.Substring(AuthenticationTypeSwitch.Length);
                if (KerberosAuthenticationType.Equals(authenticationType, StringComparison.OrdinalIgnoreCase))
                {
                    return AuthenticationType.kerberos;
                }
            }

            return AuthenticationType.explicitAuthentication;
        }

        private static string GetUser(IEnumerable<string> args)
        {
            string userArg = args.FirstOrDefault(arg => arg.StartsWith(UserSwitch, StringComparison.OrdinalIgnoreCase));
            if (userArg != null && userArg.Length > UserSwitch.Length)
            {
                // Example: "-U:alice" gives "alice", since the prefix match ignores case.
                return userArg.Substring(UserSwitch.Length);
            }

            return null;
        }

        private static string GetPassword(IEnumerable<string> args)
        {
            string passwordArg = args.FirstOrDefault(arg => arg.StartsWith(PasswordSwitch, StringComparison.OrdinalIgnoreCase));
            if (passwordArg != null && passwordArg.Length > PasswordSwitch.Length)
            {
                // The value is returned as typed, without trimming.
                return passwordArg.Substring(PasswordSwitch.Length);                
            }

            return null;
        }

        private static string GetCertificatePath(IEnumerable<string> args)
        {
            string certificateArg = args.FirstOrDefault(arg => arg.StartsWith(CertificatePathSwitch, StringComparison.OrdinalIgnoreCase));
            if (certificateArg != null && certificateArg.Length > CertificatePathSwitch.Length)
            {
                // The path is not checked here; its existence is tested only by IsValid on the
                // Kerberos path.
                return certificateArg.Substring(CertificatePathSwitch.Length);
            }

            return null;
        }

        private static string GetRealm(IEnumerable<string> args)
        {
            // The realm is optional and not checked by IsValid, so it can stay null.
            string realmArg = args.FirstOrDefault(arg => arg.StartsWith(ClientRealmSwitch, StringComparison.OrdinalIgnoreCase));
            if (realmArg != null && realmArg.Length > ClientRealmSwitch.Length)
            {
                return realmArg.Substring(ClientRealmSwitch.Length);
            }

            return null;
        }
    }
}
