using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// A page of a wizard or property dialog; its DataContext is the page's view model and Id
    /// names the page.
    /// </summary>
    public class WizardPageBase : UserControl
    {
        public WizardPageBase(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
