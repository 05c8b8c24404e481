using System;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments
{
    /// <summary>
    /// Tells the wizard's view where the view model asks it to go.
    /// </summary>
    public class WizardNavigationEventArgs : EventArgs
    {
        public WizardNavigationEventArgs(NavigateTo navigateTo)
        {
            NavigateTo = navigateTo;
        }

        public NavigateTo NavigateTo { get; private set; }
    }
}
