/*
 * Settable app pool record behind IAppPool; managers fill name, account, identity type and runtime
 * version, and Name and Account can be overridden.
 */
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{

    public class AppPoolBase : IAppPool
    {
        /// <summary>
        ///     Name of the app pool
        /// </summary>
        public virtual string Name { get; set; }

        public virtual NTAccount Account { get; set; }
        public IdentityType IdentityType { get; set; }
        public string ManagedRuntimeVersion { get; set; }
    }
}
