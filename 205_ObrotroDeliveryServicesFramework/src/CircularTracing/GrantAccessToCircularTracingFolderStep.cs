using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing
{
    /// <summary>
    /// Step that puts ACLs on the circular tracing directory.
    /// </summary>
    public class GrantAccessToCircularTracingFolderStep : GrantFolderPermissionStep
    {
        /// <summary>
        /// Constructs an instance of GrantAccessToCircularTracingFolderStep.
        /// </summary>
        public GrantAccessToCircularTracingFolderStep(NTAccount account)
            : base(account, DSRegistry.GetRegistry().Path.TracePath, FileSystemRights.FullControl)
        {
        }
    }
}
