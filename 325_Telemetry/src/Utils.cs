using System.Reflection;

namespace Telemetry
{
    public static class Utils
    {
        /// <summary>
        /// Redirects loads of shortName to targetVersion with the given public key token. Other
        /// names return null, so other handlers can still resolve them.
        /// </summary>
        public static void RedirectAssembly(
            string shortName, 
            System.Version targetVersion,
            string publicKeyToken)
        {
            System.ResolveEventHandler handler = null;

            handler = new System.ResolveEventHandler(
                (sender, args) =>
                {
                    var requestedAssembly = new AssemblyName(args.Name);
                    if (requestedAssembly.Name != shortName)
                        return null;

                    requestedAssembly.Version = targetVersion;

                    // AssemblyName does not provide API for converting the public key token to byte[],
                    // so we ask another instance of AssemblyName to compute it for us.
                    //
                    var tokenizingAssemblyName = new AssemblyName("x, PublicKeyToken=" + publicKeyToken);
                    requestedAssembly.SetPublicKeyToken(tokenizingAssemblyName.GetPublicKeyToken());

                    // Use invariant culture when resolving the assemblies
                    requestedAssembly.CultureInfo = System.Globalization.CultureInfo.InvariantCulture;

                    // Detach ourselves to avoid infinite recursion in case the target
                    // assembly uses types from the current assembly.
                    //
                    System.AppDomain.CurrentDomain.AssemblyResolve -= handler;

                    var result = System.Reflection.Assembly.Load(requestedAssembly);

                    return result;
                });

            System.AppDomain.CurrentDomain.AssemblyResolve += handler;
        }
    }
}
