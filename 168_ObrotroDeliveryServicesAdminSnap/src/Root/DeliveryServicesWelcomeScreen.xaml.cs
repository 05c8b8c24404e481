/*
 * Code-behind for the root welcome screen. When MMC initializes the control, it resolves the view
 * model, binds it as DataContext and gives both the view model and the scope node a reference to
 * the form view. If the snap-in is enabled, each plugin's "Root" control is added to the panel.
 * When the snap-in is disabled or in DeliveryServices mode, events are published that the view
 * model uses to leave its loading state.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    using System.Windows.Controls;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// Interaction logic for DeliveryServicesWelcomeScreen.xaml
    /// </summary>
    public partial class DeliveryServicesWelcomeScreen : UserControl, IFormViewControl
    {
        public DeliveryServicesWelcomeScreen()
        {
            Logger.TraceInfo("Construct DeliveryServicesWelcomeScreen");

            this.InitializeComponent();
        }

        public DeliveryServicesWelcomeScreenViewModel ViewModel
        {
            // Casts DataContext, so a DataContext of any other type throws InvalidCastException
            // here.
            get { return (DeliveryServicesWelcomeScreenViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public void Initialize(FormView view)
        {
            Logger.TraceInfo("Initialize DeliveryServicesWelcomeScreen");

            // The view model subscribes to the aggregator events in its constructor, so it must be
            // created before the publishes at the end of this method or it would miss them.
            this.ViewModel = IoC.Resolve<DeliveryServicesWelcomeScreenViewModel>();
            this.ViewModel.View = view;

            // Assumes the view's scope node is a DeliveryServicesNode; any other node type makes
            // this cast throw.
            var node = (DeliveryServicesNode)view.ScopeNode;
            node.View = view;
            var enabled = node.SnapIn.GetIsEnabled();

            if (enabled)
            {
                var plugins = ((DeliveryServicesNode)view.ScopeNode).Plugins;

                foreach (IPluggableScopeNode plugin in plugins)
                {
                    // A null result means the plugin offers no control for the root screen.
                    // Controls are added in the order the plugins are enumerated.
                    var result = plugin.GetViewControl(view, "Root");

                    if (result != null)
                    {
                        this.Panel.Children.Add(result);
                    }
                }
            }

            var mode = ((DeliveryServicesNode)view.ScopeNode).Mode;

            // If the SnapIn is not enabled or is a primary DS deployment, 
            // publish events to clear the loading and error state 
            // and to report whether the console is enabled.
            if (!enabled || mode == Interfaces.OperationMode.DeliveryServices)
            {
                var e = IoC.Resolve<IEventAggregator>();
                e.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
                e.GetEvent<WelcomeScreenErrorEvent>().Publish(null);
                // Publishing false makes the view model create a ConsoleDisabledViewModel, and
                // publishing true clears it.
                e.GetEvent<ConsolePropertyChangedEvent>().Publish(
                    new ConsolePropertyChangedEventArgs(ConsoleProperty.IsEnabled, enabled));
            }
        }
    }
}
