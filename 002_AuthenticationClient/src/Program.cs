/*
 * Console entry point that parses switches, validates them, runs one authentication attempt of the
 * chosen kind and prints the resulting status. Each Perform method builds its settings through a
 * settings parser, wraps them in an authenticator and makes a single Authenticate call. An invalid
 * argument set prints the usage line and exits without contacting any authenticator.
 */
namespace AuthenticationClient
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Client;
    using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// explicitAuthentication is the first member, so it is also the enum's default value.
    /// </summary>
    public enum AuthenticationType
    {
        explicitAuthentication,
        kerberos
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            Arguments arguments = Arguments.Parse(args);
            if (!arguments.IsValid())
            {
                DisplayUsage();
                return;
            }

            AuthenticationResult result;
            // Every value other than explicitAuthentication takes the Kerberos branch.
            if (arguments.AuthenticationType == AuthenticationType.explicitAuthentication)
            {
                result = PerformExplicitAuthentication(arguments);
            }
            else
            {
                result = PerformKerberosAuthentication(arguments);
            }

            // Only the status of the result is printed.
            Console.WriteLine("Authentication attempt resulted in: {0}", result.AuthenticationStatus);
        } 

        /// <summary>
        /// Reads positional arguments, with the first as the user identity and the second as the
        /// password. With fewer than two it prints usage and returns null.
        /// </summary>
        private static UserInfo ProcessArgs(string[] args)
        {
            if (args == null || args.Length < 2)
            {
                DisplayUsage();
                return null;
            }

            return new UserInfo { UserIdentity = args[0], Password = args[1] };
        }

        private static void DisplayUsage()
        {
            Console.WriteLine("Usage: AuthenticationClient " +
                              "-a:explict|kerberos " +
                              "-p:Explict Password " +
                              "-u:username " +
                              "-c:certificate file path " +
                              "-r:user realm");
        }
        
        private static AuthenticationResult PerformExplicitAuthentication(Arguments arguments)
        {
            var parser = new DelegatedExplicitAuthenticationClientSettingsParser();
            var settings = parser.CreateDelegatedAuthenticationClientSettings();
            var explicitAuthenticator = new DelegatedExplicitAuthenticator(settings);

            var userInfo = new UserInfo { UserIdentity = arguments.User, Password = arguments.Password };
            // The user and password come straight from the switches; IsValid has already ensured
            // the user is non-empty and the password non-null.
            return explicitAuthenticator.Authenticate(userInfo, true);
        }

        private static AuthenticationResult PerformKerberosAuthentication(Arguments arguments)
        {
            var parser = new DelegatedKerberosAuthenticationClientSettingsParser();
            var settings = parser.CreateDelegatedAuthenticationClientSettings();
            var kerberosAuthenticator = new DelegatedKerberosAuthenticator(settings);

            // A user name takes precedence over a certificate. For example, "-a:kerberos -u:bob
            // -c:x.cer" authenticates as bob and ignores the file, and a missing -r: passes a null
            // realm.
            if (!string.IsNullOrEmpty(arguments.User))
            {
                return kerberosAuthenticator.Authenticate(arguments.User, arguments.ClientRealm);
            }

            // Reached only without a user name, where IsValid required the certificate file to
            // exist.
            var certificate = new X509Certificate2(arguments.CertificatePath);
            return kerberosAuthenticator.Authenticate(certificate, null, null);
        }
    }

}
