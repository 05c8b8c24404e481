/*
 * Base for console extensions tied to a service. Every hook is virtual with an empty or null
 * default, so a subclass overrides only what it contributes.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions
{
    public abstract class AdminConsoleExtensionBase : AdminConsoleServiceExtensionBase
    {
        protected AdminConsoleExtensionBase(string serviceName)
            : base(serviceName)
        {
        }

        public virtual void InitializeExtension()
        {
        }

        public virtual void InitializeExtensionData()
        {
        }

        /// <summary>
        /// The default returns null rather than an empty list. Columns, context actions and status
        /// messages follow the same rule, so anything using these defaults receives null.
        /// </summary>
        public virtual IList<AdminConsoleExtensionActionBase> GetExtensionActions()
        {
            return null;
        }

        /// <summary>
        /// The base ignores identityColumnViewModel.
        /// </summary>
        public virtual List<GridColumnViewModel> GetExtensionColumns(GridColumnViewModel identityColumnViewModel)
        {
            return null;
        }

        public virtual IList<AdminConsoleExtensionActionBase> GetContextExtensionActions()
        {
            return null;
        }

        public virtual IList<StatusMessage> GetStatusMessages()
        {
            return null;
        }
    }
}
