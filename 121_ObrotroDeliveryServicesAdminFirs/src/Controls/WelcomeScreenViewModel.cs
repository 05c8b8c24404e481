/*
 * View model behind the welcome screen. It turns the two button commands into events on the shared
 * event aggregator, and relays a service-refresh start as a loading event. It also exposes
 * bindable cluster state that raises change notifications. The welcome screen code-behind sets
 * View when it initializes the control.
 */
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.ComponentModel;
using System;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Events;
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls
{
    public class WelcomeScreenViewModel : IScopeNodeView, INotifyPropertyChanged
    {
        private bool joinedCluster;
        private ConsoleDisabledViewModel joinedClusterViewModel;
        public event PropertyChangedEventHandler PropertyChanged;

        public WelcomeScreenViewModel()
        {
            Logger.TraceInfo("Initializing WelcomeScreenViewModel for FirstTimeConfigurationScopeNode.");
            EventAggregator = IoC.Resolve<IEventAggregator>();

            // The false argument asks the Composite event not to keep a strong reference to the
            // subscriber, so this subscription does not by itself keep the view model alive.
            EventAggregator.GetEvent<ServiceRefreshStartedEvent>().Subscribe(_ =>
            {
                EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(true);
            }, false);
        }

        /// <summary>
        /// Each read builds a new command instance; executing it only logs and publishes
        /// NewClusterDeploymentEvent with empty arguments.
        /// </summary>
        public ICommand NewClusterDeploymentCommand
        {
            get
            {
                return new DelegateCommand<object>(_ =>
                {
                    Logger.TraceInfo("FirstTimeConfig NewClusterDeploymentCommand clicked");

                    EventAggregator.GetEvent<NewClusterDeploymentEvent>().Publish(EventArgs.Empty);
                });
            }
        }

        public ICommand JoinClusterDeploymentCommand
        {
            get
            {
                return new DelegateCommand<object>(_ =>
                {
                    Logger.TraceInfo("FirstTimeConfig JoinClusterDeploymentCommand clicked");

                    EventAggregator.GetEvent<JoinClusterDeploymentEvent>().Publish(EventArgs.Empty);
                });
            }
        }

        public FormView View { get; set; }
        /// <summary>
        /// The setter raises PropertyChanged only when the reference actually changes, so assigning
        /// the same object again is silent.
        /// </summary>
        public ConsoleDisabledViewModel JoinedClusterViewModel { get {return joinedClusterViewModel;} set { if (joinedClusterViewModel != value) { joinedClusterViewModel = value; InvokePropertyChanged("JoinedClusterViewModel"); } } }
        public bool JoinedCluster { get { return joinedCluster;  } set { if (joinedCluster != value) { joinedCluster = value; InvokePropertyChanged("JoinedCluster"); } } }

        /// <summary>
        /// Read straight from the snap-in's static flag; no change notification is raised, so
        /// bindings see only the value at the time they read it.
        /// </summary>
        public bool IsDomainJoinedHost { get { return AdminConsoleSnapIn.IsDomainJoinedHost; } }

        /// <summary>
        /// The handler is copied to a local so that a listener removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            var changed = PropertyChanged;
            if (changed != null)
                changed(this, new PropertyChangedEventArgs(propertyName));
        }

        private IEventAggregator EventAggregator { get; set; }
    }
}
