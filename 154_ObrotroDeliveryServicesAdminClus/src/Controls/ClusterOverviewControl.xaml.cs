using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>
    /// The server group's overview, shown in the node's form view: its base address, its members and
    /// their synchronization status, bound to the node's ClusterViewModel.
    /// </summary>
    public partial class ClusterOverviewControl : IFormViewControl
    {
        public ClusterOverviewControl()
        {
            InitializeComponent();
        }

        public void Initialize(FormView view)
        {
            var viewModel = IoC.Resolve<ClusterViewModel>();
            viewModel.View = view;
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
