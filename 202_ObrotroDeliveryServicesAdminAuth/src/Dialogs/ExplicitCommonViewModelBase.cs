/*
 * Abstract base for dialog view models that edit an ExplicitCommonModel. It keeps the
 * business-logic object passed to its constructor. Derived classes receive a model through
 * SetExplicitCommonModel and may store it in DataModel.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs
{
    public abstract class ExplicitCommonViewModelBase : DialogViewModelBase
    {
        protected ExplicitCommonViewModelBase(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            ExplicitCommonBL = explicitBL;
        }

        /// <summary>
        /// Set only in the constructor; PasswordOptionsViewModel writes its saved values through
        /// it.
        /// </summary>
        protected IExplicitCommonBL ExplicitCommonBL { get; private set; }

        protected ExplicitCommonModel DataModel { get; set; }

        public abstract void SetExplicitCommonModel(ExplicitCommonModel explicitCommonModel);
    }
}
