/*
 * Hosts a per-node view model for the Stores full configuration screen, built by Initialize and
 * kept as the DataContext. Creating the view model resolves the event aggregator and navigator
 * from IoC and immediately publishes WelcomeScreenLoadingEvent with false. It exposes two
 * commands: one shows the node named by the scope node's plugin name, and one publishes a request
 * to show the wizard for "Stores". Until Initialize runs, ViewModel reads back null.
 */
using System.Windows.Controls;

using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    using Microsoft.Practices.Composite.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for FullConfigControl.xaml
    /// </summary>
    public partial class FullConfigControl
    {
        public FullConfigControl()
        {
            InitializeComponent();
        }

        internal FullConfigViewModel ViewModel
        {
            // The cast throws if DataContext holds anything other than a FullConfigViewModel.
            get { return (FullConfigViewModel)DataContext; }
            set { DataContext = value; }
        }

        internal void Initialize(PluggableScopeNodeBase scopeNode, FormView view)
        {
            Logger.TraceInfo("Initializing Stores full config control");

            // Setup the view model
            ViewModel = new FullConfigViewModel(scopeNode);
        }
    }

    public class FullConfigViewModel
    {
        public FullConfigViewModel(PluggableScopeNodeBase scopeNode)
        {
            this.EventAggregator = IoC.Resolve<IEventAggregator>();
            this.Navigator = IoC.Resolve<INavigator>();

            // The command ignores its parameter and captures scopeNode, so it always navigates to
            // the plugin of the node passed at construction.
            this.NavigateCommand = new DelegateCommand<object>(_ => this.Navigator.ShowNode(scopeNode.PluginName));

            this.EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
        }

        private IEventAggregator EventAggregator { get; set; }
        private INavigator Navigator { get; set; }
        public ICommand NavigateCommand { get; set; }
        public ICommand CreateCommand
        {
            get
            {
                // Each read builds a new command instance.
                return new DelegateCommand<object>(_ => this.EventAggregator.GetEvent<RequestShowWizardEvent>().Publish(new ServiceEventArgs("Stores")));
            }
        }
    }
}
