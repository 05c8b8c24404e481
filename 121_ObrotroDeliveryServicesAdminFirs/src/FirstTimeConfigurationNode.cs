/*
 * Plugs first-time setup into the admin console. Initialize registers the cluster BL types,
 * subscribes the node to the new-deployment and join-cluster events, and records whether the host
 * is domain joined. GetViewControl builds the welcome screen for the root plugin in first-use mode
 * and keeps its view model, which the join handler updates after a successful join. Each event
 * handler first checks whether the site is already configured; if so, it skips setup and publishes
 * SetupCompleteEvent with the bypass state. Otherwise it runs the join dialog loop or the
 * new-deployment wizard, and it publishes SetupCompleteEvent only when that succeeds.
 */
using System;
using System.Management;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode
{
    [PluggableScopeNode]
    public class FirstTimeConfigurationNode : PluggableScopeNodeBase
    {
        #region Private Properties

        /// <summary>
        /// Set in Initialize from IsDomainMember. The join handler reads
        /// AdminConsoleSnapIn.IsDomainJoinedHost instead of this.
        /// </summary>
        public static bool IsDomainJoinedHost { get; private set; }

        /// <summary>
        /// Assigned only in GetViewControl. OnJoinClusterDeployment writes the join result into
        /// this same instance, which the welcome screen was initialized with.
        /// </summary>
        private WelcomeScreenViewModel welcomeScreenViewModel;

        #endregion Private Properties

        #region Public methods

        public override void Initialize()
        {
            Logger.TraceInfo("Initializing FirstTimeConfigurationNode");

            // Register view models and BLs for future IoC resolution
            IoC.RegisterType<JoinClusterViewModel>();
            // The container-controlled lifetime gives one shared BL instance per container, which
            // each ClusterJoinController resolves in its constructor, so these registrations must
            // exist before a controller is created.
            IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager(), false);
            IoC.RegisterType<IConfigurationReplicationBL, ConfigurationReplicationBL>(new ContainerControlledLifetimeManager(), false);

            // Enable standard verbs for the scope node
            this.EnabledStandardVerbs = StandardVerbs.Print;

            // Set the scopenode display name
            this.DisplayName = Resources.FirstTimeConfigurationNodeDisplayName;

            // Register events
            this.EventAggregator.GetEvent<NewClusterDeploymentEvent>().Subscribe(this.OnNewClusterDeployment, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.PublisherThread, false);
            // Both handlers run on the publishing thread. The final false argument means the
            // subscriptions hold no strong reference to this node.
            this.EventAggregator.GetEvent<JoinClusterDeploymentEvent>().Subscribe(this.OnJoinClusterDeployment, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.PublisherThread, false);

            // IsDomainMember queries WMI here. A failure in that query is not caught, so the
            // exception leaves Initialize before the node registers with the navigator.
            FirstTimeConfigurationNode.IsDomainJoinedHost = this.IsDomainMember();

            // register the scope node with navigator class
            this.Navigator.Register(this);
        }

        public override System.Windows.Controls.UserControl GetViewControl(FormView view, string requestingPluginName)
        {
            Logger.TraceInfo("GetViewControl FirstTime");
            // Only the root plugin in first-use mode gets the welcome screen; every other request
            // gets null.
            if ("Root".Equals(requestingPluginName) && (this.Mode == OperationMode.FirstUse) )
            {
                this.welcomeScreenViewModel = IoC.Resolve<WelcomeScreenViewModel>();

                var welcomeScreen = new WelcomeScreen();
                welcomeScreen.Initialize(view, this.welcomeScreenViewModel);
                return welcomeScreen;
            }
            return null;
        }
        #endregion Public methods

        /// <summary>
        /// Shows the join dialog until the loop ends. A RetryRequired result reopens the dialog
        /// with the returned message and the hostname the user typed. Completed publishes
        /// SetupCompleteEvent and updates the welcome screen. Any other status, or a dialog closed
        /// without OK, stops the loop.
        /// </summary>
        private void OnJoinClusterDeployment(EventArgs args)
        {
            Logger.TraceInfo("JoinClusterDeployment Clicked");

            if (IsAlreadyConfigured())
            {
                this.BypassFirstTimeConfiguration();
                return;
            }

            bool done = false;

            string infoMessage = string.Empty;
            string authorizerHostname = string.Empty;

            // One controller serves every dialog in the loop, so its JoinResponse carries over
            // between attempts.
            var controller = new ClusterJoinController();
            do
            {
                using (var dialog = new MMCDialogHost<JoinClusterDialog, JoinClusterViewModel>())
                {
                    dialog.ViewModel.WindowTitle = Resources.JoinExistingCluster_Dialog_TitleText;
                    dialog.ViewModel.Controller = controller;

                    // infoMessage stays empty until a retry sets it, so the first dialog opens
                    // with no message and no prefilled hostname.
                    if (string.IsNullOrEmpty(infoMessage) == false)
                    {
                        dialog.ViewModel.InfoMessageText = infoMessage;
                        dialog.ViewModel.AuthorizerHostname = authorizerHostname;
                    }

                    if (this.SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                    {
                        switch (dialog.ViewModel.Controller.JoinResponse.Status)
                        {
                            case ClusterJoinStatus.RetryRequired:
                                infoMessage = dialog.ViewModel.Controller.JoinResponse.StatusMessage;
                                authorizerHostname = dialog.ViewModel.AuthorizerHostname;
                                break;

                            case ClusterJoinStatus.Completed:
                                Logger.TraceInfo("FirstTimeConfiguration.OnJoinClusterDeployment: Join completed successfully");
                                done = true;

                                var args1 = new SetupCompleteEventArgs("FirstTimeConfiguration", SetupCompletedState.JoinedCluster);
                                this.EventAggregator.GetEvent<SetupCompleteEvent>().Publish(args1);
                                // Sets JoinedCluster to the snap-in's domain-joined flag.
                                if (AdminConsoleSnapIn.IsDomainJoinedHost)
                                {
                                    this.welcomeScreenViewModel.JoinedCluster = true;
                                }
                                else
                                {
                                    this.welcomeScreenViewModel.JoinedCluster = false;
                                }
                                // The message names RemoteServer, which the controller set when
                                // the join got past authorization.
                                this.welcomeScreenViewModel.JoinedClusterViewModel = new ConsoleDisabledViewModel()
                                {
                                    Icon      = Icon.Success,
                                    Message   = string.Format(Resources.WelcomeScreen_Heading_JoinedCluster_Message, dialog.ViewModel.Controller.JoinResponse.RemoteServer)
                                };
                                break;

                            // Rejected, Failed, Unknown and any other non-retry status end the
                            // loop without publishing anything.
                            default:
                                done = true;
                                break;
                        }
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
            while (done == false);
        }

        /// <summary>
        /// The wizard controller is assigned before ShowWizard and read back afterwards. An OK
        /// result with HasError logs the failure and publishes nothing, and a result other than OK
        /// does nothing.
        /// </summary>
        private void OnNewClusterDeployment(EventArgs args)
        {
            Logger.TraceInfo("NewClusterDeployment Clicked");

            if (IsAlreadyConfigured())
            {
                this.BypassFirstTimeConfiguration();
                return;
            }

            this.WizardController = new FTUWizardController();

            if (this.ShowWizard(Resources.NewClusterDialog_TitleText) == DialogResult.OK)
            {
                if (((FTUWizardController)this.WizardController).HasError == true)
                {
                    Logger.TraceError("NewClusterDeployment Failed");
                    return;
                }

                Logger.TraceInfo("NewClusterDeployment Completed");

                var args1 = new SetupCompleteEventArgs("FirstTimeConfiguration", SetupCompletedState.CreatedNewDeployment);
                this.EventAggregator.GetEvent<SetupCompleteEvent>().Publish(args1);
            }
        }

        /// <summary>
        /// Loads this machine's Win32_ComputerSystem instance through WMI. DomainRole values 0 and
        /// 2 give false, and every other value gives true.
        /// </summary>
        public bool IsDomainMember()
        {
            using ( ManagementObject wmiObject = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName)))
            {
                wmiObject.Get();
                ushort domainRole = (ushort)wmiObject["DomainRole"];

                return ((domainRole != 0) && (domainRole != 2));
            }
        }

        #region Private Methods

        /// <summary>
        /// Resolves IUtilitiesBL on each call and returns its IsSiteConfigured answer.
        /// </summary>
        private static bool IsAlreadyConfigured()
        {
            Logger.TraceInfo("FirstTimeConfigurationNode.IsAlreadyConfigured");

            var utilitiesBl = IoC.Resolve<IUtilitiesBL>();
            return utilitiesBl.IsSiteConfigured();
        }

        /// <summary>
        /// Tells the user the server already belongs to a deployment, then publishes
        /// SetupCompleteEvent with the bypassed state while showing a wait cursor.
        /// </summary>
        private void BypassFirstTimeConfiguration()
        {
            Logger.TraceInfo("FirstTimeConfigurationNode.BypassFirstTimeConfiguration");

            this.MessageBoxProvider.Show(Resources.WelcomeScreen_Message_PartOfAnExistingDeployment);

            Cursor.Current = Cursors.WaitCursor;

            Action<object> beginAction = (state) =>
                {
                    var setupCompleteArgs = new SetupCompleteEventArgs("FirstTimeConfiguration", SetupCompletedState.BypassedInitialConfiguration);
                    this.EventAggregator.GetEvent<SetupCompleteEvent>().Publish(setupCompleteArgs);
                };
            // BeginInvoke hands the publish to the snap-in, and EndInvoke blocks until it has run,
            // so Refresh and the cursor reset come after it. The action ignores its state
            // argument.
            var result = this.SnapIn.BeginInvoke(beginAction, new object[] { this });

            this.SnapIn.EndInvoke(result);
            this.Refresh(null);
            Cursor.Current = Cursors.Default;
        }
        #endregion Private methods
    }
}
