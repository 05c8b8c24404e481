/*
 * Shared base for this extension's actions. Its constructor resolves IExplicitCommonBL from the
 * IoC container and clears the BL's cached model, so the first GetDataModel call after an action
 * is built loads data again.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    /// <summary>
    /// Base class for other action handlers
    /// </summary>
    public abstract class ActionHandlerBase : AuthenticationExtensionActionBase
    {
        #region Construction

        protected ActionHandlerBase(string id, string displayName) : base(id, displayName)
        {
            ExplicitCommonBL = IoC.Resolve<IExplicitCommonBL>();
            ExplicitCommonBL.InvalidateDataModel();
        }

        #endregion

        /// <summary>
        /// Returns true by default; StartCredentialWalletService overrides it.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return true;
            }
        }
        
        protected IExplicitCommonBL ExplicitCommonBL { get; private set; }

        
        protected ExplicitCommonModel GetDataModel()
        {
            // Use the cached data model, or get a new one.
            if (ExplicitCommonBL.DataModel == null)
            {
                // Isn't modified until user makes changes in dialog.
                this.IsModified = false;
                // With a site summary, the model is loaded for that IIS site; without one,
                // GetExplicitDataModel(null) gives an empty model. Both calls store the result in
                // the BL's DataModel, so later calls get the cached object.
                return AuthenticationSiteSummary != null ? 
                    ExplicitCommonBL.RefreshExplicitDataModel(AuthenticationSiteSummary.IISSiteDetails) : ExplicitCommonBL.GetExplicitDataModel(null);
            }

            return ExplicitCommonBL.DataModel;
        }
    }
}
