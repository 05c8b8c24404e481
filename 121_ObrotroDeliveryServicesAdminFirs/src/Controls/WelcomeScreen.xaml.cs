/*
 * Code-behind for the first-time configuration welcome screen, a WPF user control. The constructor
 * resolves the shared event aggregator from the container. Initialize must then be called to
 * attach the view model as the data context and give it the console form view. Finally it
 * publishes a not-loading flag and a null error for other listeners.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Common;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls
{
    /// <summary>
    /// Interaction logic for WelcomeScreen.xaml
    /// </summary>
    public partial class WelcomeScreen : UserControl
    {
        public WelcomeScreen()
        {
            Logger.TraceInfo("WelcomeScreen Constructor");
            InitializeComponent();

            EventAggregator = IoC.Resolve<IEventAggregator>();
        }

        /// <summary>
        /// The view model is stored only as the DataContext, so the getter's cast throws if the
        /// DataContext was set to an object of another type.
        /// </summary>
        internal WelcomeScreenViewModel ViewModel { get { return (WelcomeScreenViewModel)this.DataContext; } set { this.DataContext = value; } }
        private IEventAggregator EventAggregator { get; set; }

        internal void Initialize(FormView view, WelcomeScreenViewModel viewModel)
        {
            Logger.TraceInfo("Initializing First Time Configuration Welcome Screen");
            ViewModel = viewModel;
            ViewModel.View = view;

            // Both events go out only after the view model and view are attached, so listeners see
            // a fully set-up screen.
            EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(false);
            EventAggregator.GetEvent<WelcomeScreenErrorEvent>().Publish(null);
        }
    }
}
