/*
 * A form view that makes itself the navigator's selected view each time MMC shows it. It reports
 * itself as its own view and has no context or pluggable scope node.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Microsoft.ManagementConsole;

    internal class DeliveryServicesFormView : FormView, IPluggableScopeNodeView, IScopeNodeView
    {
        protected override void OnShow()
        {
            // This runs on every show, not only the first, so the navigator follows whichever view
            // is currently displayed.
            IoC.Resolve<INavigator>().SelectedView = this;
        }

        public FormView View
        {
            get { return this; }
        }

        public object Context
        {
            get { return null; }
        }

        public IPluggableScopeNode PluggableScopeNode
        {
            get { return null; }
        }
    }
}
