/*
 * Provides the cluster service node in the Delivery Services management console. It lists cluster
 * actions, runs the add, remove, propagate and change-hostname dialogs, and reacts to events
 * published by other parts of the console. Initialize must run first: it registers types in the
 * Unity container, resolves the shared cluster logic and local server info, and subscribes to
 * events. OnServiceChanged replaces Context with the latest ClusterNodeSummary, and
 * ClusterSummary, the remove handler and GetPropagationSourceServerInfo all read Members from that
 * Context. After a dialog closes with OK, the node refreshes itself, which reloads cluster details
 * through ClusterController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.ChangeHostname;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.PropagateConfiguration;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.RemoveClusterMember;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Windows.Forms;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    /// <summary>
    /// Represents the Cluster service scope node in the Delivery Services UI
    /// </summary>
    [PluggableScopeNode]
    public class ClusterNode : PluggableScopeNodeBase
    {
        /// <summary>
        /// Identifiers passed to ScopeNodeActionHelper to tag each actions pane item;
        /// ClusterNodeSeparatorId tags the separator between the member actions and the propagate
        /// action.
        /// </summary>
        public const string RemoveMemberId = "RemoveMember";
        public const string AddMemberId = "AddMember";
        public const string PropagateConfigurationId = "PropagateConfiguration";
        public const string ClusterNodeSeparatorId = "ClusterNodeSeparator";
        public const string ChangeBaseURLId = "ChangeBaseURL";

        /// <summary>
        /// Resolved in Initialize and resolved again in WarnIfClusterMemberUpgradeNeeded; the
        /// actions pane and the upgrade and propagation checks read it, so none of them can run
        /// before Initialize.
        /// </summary>
        private IClusterConfigurationBL clusterConfigurationBL;
        /// <summary>
        /// Captured once in Initialize; used to find this machine in the member list by Equals and
        /// to name the local hostname in the propagate prompt.
        /// </summary>
        private ServerInfo localServer;

        #region Models

        /// <summary>
        /// Casts Context, which OnServiceChanged sets from the event payload; if Context holds any
        /// other type the cast throws InvalidCastException.
        /// </summary>
        protected ClusterNodeSummary ClusterSummary
        {
            get { return ((ClusterNodeSummary)Context); }
        }

        /// <summary>
        /// Container singleton resolved in Initialize; OnServiceChanged pushes each new summary and
        /// base URI into it.
        /// </summary>
        private ClusterViewModel ViewModel { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// The order matters: registrations come first so the Resolve calls below can find the
        /// types, and UtilitiesBl must be set before localServer is read from it.
        /// </summary>
        public override void Initialize()
        {
            Logger.TraceInfo("Initializing ClusterNode");

            // Registered with no lifetime manager, so Unity builds a new instance each time one of
            // these view models is resolved.
            IoC.RegisterType<AddClusterMemberViewModel>();
            IoC.RegisterType<PropagateConfigurationViewModel>();
            IoC.RegisterType<PropagationProgressViewModel>();
            IoC.RegisterType<RemoveClusterMemberViewModel>();

            // ContainerControlledLifetimeManager makes each of these a container-wide singleton,
            // so later resolutions (as in WarnIfClusterMemberUpgradeNeeded) return the same
            // instance as the one stored here.
            IoC.RegisterType<ClusterViewModel>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager(), false);
            IoC.RegisterType<IConfigurationReplicationBL, ConfigurationReplicationBL>(new ContainerControlledLifetimeManager(), false);
            
            // Must follow the interface registrations above; Unity cannot build an interface that
            // has no mapping.
            clusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
            UtilitiesBl = IoC.Resolve<IUtilitiesBL>();
            localServer = UtilitiesBl.LocalServer;

            ViewModel = IoC.Resolve<ClusterViewModel>();

            // enable built-in verbs
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // The same domain-join flag also decides in PopulateClusterActions whether any member
            // actions are offered.
            if (AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                DisplayName = Resources.ClusterNodeDisplayName;
                PluginDescription = Resources.FullModeBtn_DescriptionText;
            }
            else
            {
                DisplayName = Resources.ClusterNodeDisplayNameAltName;
                PluginDescription = Resources.FullModeBtn_DescriptionTextAltText;
            }

            PluginIconSource = GetIconSource();
            AttachTypedFormViewDescription<MMCViewHost<ClusterOverviewControl>, ClusterFormView>(Resources.Cluster_Service_Node);

            // Subscribe to events raised by other elements of the Delivery Services UI
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnServiceChanged, threadOption: ThreadOption.PublisherThread, keepSubscriberReferenceAlive: false,
                                                                                               filter: args => AdminConsoleServices.IsForCluster(args));
            // Uses the default subscription options; the handler filters for the IsEnabled
            // property itself.
            EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Subscribe(OnConsolePropertyChanged);
            // Runs on the publishing thread with a weak subscriber reference, and the handler may
            // open a modal propagation dialog on that thread.
            EventAggregator.GetEvent<RequiresPropagationCheckEvent>().Subscribe(OnRequiresPropagationCheck, ThreadOption.PublisherThread, false);

            // Extensions registered under the key "Cluster" are appended to this node's Extensions
            // list.
            var pluginDiscovery = IoC.Resolve<IPluginDiscovery>();
            Extensions.AddRange(pluginDiscovery.DiscoverExtensions("Cluster"));

            SetupIcon();

            // Registration lets Navigator.ShowNode(PluginName) in WarnIfClusterMemberUpgradeNeeded
            // find and select this node.
            Navigator.Register(this);
        }

        /// <summary>
        /// Set in Initialize; OnServiceChanged uses it to read the base host URI.
        /// </summary>
        protected IUtilitiesBL UtilitiesBl { get; set; }

#endregion

#region Data population

        /// <summary>
        /// Initializes the data.
        /// </summary>
        public override void InitializeData()
        {
            Logger.TraceInfo("Initializing ClusteNode Data");
            // Performs the same reload as Refresh; the resulting service-change event is what
            // updates Context.
            ClusterController.RefreshClusterDetails();
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        /// <param name="status">The status.</param>
        public override void Refresh(AsyncStatus status)
        {
            Logger.TraceInfo("Refreshing ClusteNode Data");
            // The status argument is not used, which is why the handlers below call Refresh(null).
            ClusterController.RefreshClusterDetails();
        }

#endregion

#region Actions pane

        /// <summary>
        /// Gets the actions.
        /// </summary>
        /// <returns></returns>
        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            Logger.TraceInfo("GetActions Context Not Null");
            return PopulateClusterActions();
        }

        private List<ActionsPaneItemWrapper> PopulateClusterActions()
        {
            Logger.TraceInfo("Getting ClusterNode Actions");
 
            // Starts empty, so a host that is not domain-joined gets only the change-hostname
            // action.
            List<ActionsPaneItemWrapper> actions = new List<ActionsPaneItemWrapper>();

            if (AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                // The member count is queried each time the pane is built. For example, with 3
                // members the pane shows Add, Remove, a separator and Synchronize; with 1 member
                // it shows only Add.
                if (clusterConfigurationBL.GetClusterMembersCount() > 1)
                {
                    actions =
                        new List<ActionsPaneItemWrapper>
                            {
                                ScopeNodeActionHelper.CreateAction(AddMemberId, Resources.ClusterNode_Actions_Add_Member,
                                                                   Resources.ClusterNode_Actions_Add_Member_Tooltip,
                                                                   this, OnAddMemberClicked),
                                ScopeNodeActionHelper.CreateAction(RemoveMemberId, Resources.ClusterNode_Actions_Remove_Member,
                                                                   Resources.ClusterNode_Actions_Remove_Member_Tooltip,
                                                                   this, OnRemoveMemberClicked),
                                ScopeNodeActionHelper.CreateActionSeparator(ClusterNodeSeparatorId),
                                ScopeNodeActionHelper.CreateAction(PropagateConfigurationId,
                                                                   Resources.ClusterNode_Actions_Synchronize_To_Cluster,
                                                                   Resources.ClusterNode_Actions_Synchronize_To_Cluster_Tooltip,
                                                                   this, OnPropagateToClusterClicked)
                            };
                }
                else
                {
                    actions =
                        new List<ActionsPaneItemWrapper>
                            {
                                ScopeNodeActionHelper.CreateAction(AddMemberId, Resources.ClusterNode_Actions_Add_Member,
                                                                   Resources.ClusterNode_Actions_Add_Member_Tooltip,
                                                                   this, OnAddMemberClicked)
                            };
                }
          
            }

            // Appended last in every case, whatever the domain-join state or member count.
            actions.Add(ScopeNodeActionHelper.CreateAction(ChangeBaseURLId, Resources.ClusterNode_Actions_Change_Hostname,
                                                              Resources.ClusterNode_Actions_Change_Hostname_Tooltip,
                                                              this, OnChangeBaseURLClicked));

            return actions;
        }

#endregion

#region Event Handlers


        private void OnConsolePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("ClusterNode.OnConsolePropertyChanged: {0}, {1}", args.Property, args.NewValue);

            // Only IsEnabled changes are acted on; all other console properties are logged and
            // ignored.
            if (args.Property == ConsoleProperty.IsEnabled)
            {
                OnConsoleIsEnabledPropertyChanged(args);
            }
        }

        private void OnConsoleIsEnabledPropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("ClusterNode.OnConsoleIsEnabledPropertyChanged: {0}", args.NewValue);

            // Convert.ToBoolean returns false for a null value and throws FormatException for a
            // string that is not "True" or "False".
            bool isConsoleEnabled = Convert.ToBoolean(args.NewValue);
            if (isConsoleEnabled)
            {
                WarnIfClusterMemberUpgradeNeeded();
            }
        }

        private void WarnIfClusterMemberUpgradeNeeded()
        {
            Logger.TraceInfo("ClusterNode.WarnIfClusterMemberUpgradeNeeded");

            // Because the type is registered as a container singleton, this returns the same
            // instance that Initialize stored.
            clusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
            // A single-member cluster has no other member to compare versions with.
            if (clusterConfigurationBL.GetClusterMembersCount() == 1)
            {
                return;
            }
 
            if (AreAllMembersRunningSameVersion()) { return; }

            // The warning is modal; once it is closed, the console navigates to this node so the
            // user can act on the upgrade.
            MessageBoxProvider.Show(
                Resources.UpgradeWarningDialog_Title_Text,
                Resources.UpgradeWarningDialog_Message_Text,
                Presentation.Properties.Resources.DefaultDialogTitle,
                CustomMessageBoxButton.OK,
                CustomMessageBoxIcon.Warning,
                SnapIn);
            Navigator.ShowNode(PluginName);
        }

        private bool AreAllMembersRunningSameVersion()
        {
            // Negates the check for members older than the local server, so true means that no
            // member reports an older version.
            var allSameVersion = !clusterConfigurationBL.ClusterMembersWithVersionsOlderThanLocalServer();
            Logger.TraceInfo("ClusterNode.AreAllMembersRunningSameVersion: {0}", allSameVersion);
            return allSameVersion;
        }

        private void OnRequiresPropagationCheck(EventArgs args)
        {
            // A false status triggers the post-upgrade propagation dialog; a true status does
            // nothing.
            bool clusterUpgradeStatus = clusterConfigurationBL.GetClusterUpgradeStatus();
            Logger.TraceInfo("Cluster Upgrade Status: {0}", clusterUpgradeStatus);
            if (!clusterUpgradeStatus)
            {
                PropagateAfterUpgrade();
            }
        }

        private void OnRemoveMemberClicked(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo(@"Remove Option Clicked");
            // The count is taken before the dialog opens because a later Refresh can replace the
            // summary in Context.
            ClusterNodeSummary clusterNodeSummary = (ClusterNodeSummary)Context;
            int membersBeforeRemoval = clusterNodeSummary.Members.Count;
            bool successfulRemoval = false;
            using (var dialog = new MMCDialogHost<RemoveClusterMemberDialog, RemoveClusterMemberViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.RemoveClusterMemberDialog_TitleText;
                dialog.ViewModel.PopulateMembersList(clusterNodeSummary.Members);
                if (SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                {
                    // An OK result with IsRemoved false means the removal failed; an error box is
                    // shown and there is no refresh.
                    if (!dialog.ViewModel.IsRemoved)
                    {
                        Logger.TraceInfo("Displaying Error in Remove");
                        MessageBoxProvider.Show(Resources.RemoveClusterMemberErrorHeader,
                                                                    Resources.RemoveClusterMemberErrorMessage,
                                                                    Resources.RemoveClusterMemberDialog_TitleText,
                                                                    CustomMessageBoxButton.OK,
                                                                    CustomMessageBoxIcon.Error, SnapIn);
                    }
                    else if (dialog.ViewModel.RemovedCount > 0)
                    {
                        // Propagation runs only if more than one member remains. For example, 4
                        // members minus 2 removed leaves 2, so it propagates; 3 minus 2 leaves 1,
                        // so it does not.
                        int numberOfMembersAfterRemoval = membersBeforeRemoval - dialog.ViewModel.RemovedCount;
                        if (numberOfMembersAfterRemoval > 1)
                        {
                            PropagateToCluster();
                        }
                    }

                    // When propagation ran and its dialog returned OK, it already refreshed, so
                    // the node can refresh twice in that case.
                    successfulRemoval = dialog.ViewModel.IsRemoved && dialog.ViewModel.RemovedCount > 0;
                }
            }

            if (successfulRemoval)
            {
                Refresh(null);
            }
        }
        
        private void OnAddMemberClicked(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo("[ClusterNode::OnAddMemberClicked] Add new cluster member");
            
            int serversCount;
            bool isSourceServer;
            string propagationSourceServerName;
            // Reads the member count and source-server state from the current Context summary.
            GetPropagationSourceServerInfo(out serversCount, out isSourceServer, out propagationSourceServerName);

            // if this server is not a source server and a source server is assigned - ask user to continue...
            bool isPropagationSourceServerNotAssigned = string.IsNullOrEmpty(propagationSourceServerName);
            // The prompt appears only when the cluster has more than one member, this server is
            // not the source, and a source name is recorded. For example, with 3 members and a
            // recorded source of another host, the user must confirm before the dialog opens.
            if (serversCount > 1 && !isSourceServer && !isPropagationSourceServerNotAssigned)
            {
                CustomMessageBoxResult msgBoxResult = MessageBoxProvider.Show(string.Format(
                    Resources.AddClusterMember_NotSourceServer_WarningTitle, propagationSourceServerName),
                    Resources.AddClusterMember_NotSourceServer_WarningMessage,
                    Resources.AddClusterMemberDialog_TitleText,
                    CustomMessageBoxButton.YesNo,
                    CustomMessageBoxIcon.Warning,
                    SnapIn);

                // Any result other than OK ends the handler without showing the add dialog.
                if (msgBoxResult != CustomMessageBoxResult.OK)
                {
                     return;
                }
            }
            
            using (var dialog = new MMCDialogHost<AddClusterMemberDialog, AddClusterMemberViewModel>())
            {
                // Each dialog gets its own controller instance.
                dialog.ViewModel.Controller = new ClusterAddController();
                if (SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                {
                    Refresh(null);
                }
            }
        }

        private void OnPropagateToClusterClicked(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo(@"Synchronize To Cluster clicked");

            int serversCount;
            bool isSourceServer;
            string propagationSourceServerName;
            GetPropagationSourceServerInfo(out serversCount, out isSourceServer, out propagationSourceServerName);

            bool isPropagationSourceServerNotAssigned = string.IsNullOrEmpty(propagationSourceServerName);

            // When this server is the source, or no source is recorded, the prompt asks to
            // propagate from the local hostname; otherwise it warns and names the recorded source
            // server.
            string msgBoxMsgTitle = isSourceServer || isPropagationSourceServerNotAssigned
                ? string.Format(Resources.PropagateToCluster_Message_Text_DoYouWantToPropagate, localServer.Hostname)
                : string.Format(Resources.PropagateToCluster_NotSourceServer_WarningTitle, propagationSourceServerName);
            string msgBoxMsgText = isSourceServer || isPropagationSourceServerNotAssigned
                ? Resources.PropagateToCluster_Message_Text_PropagateToCluster : 
                Resources.PropagateToCluster_NotSourceServer_WarningMessage;
            // The icon depends only on isSourceServer, so the no-recorded-source case shows the
            // confirmation text with a Warning icon.
            CustomMessageBoxIcon msgBoxIcon = isSourceServer ? CustomMessageBoxIcon.Information : CustomMessageBoxIcon.Warning;
            CustomMessageBoxResult msgBoxResult = MessageBoxProvider.Show(msgBoxMsgTitle, msgBoxMsgText,
                                           Resources.PropagateChanges_Dialog_Title,
                                           CustomMessageBoxButton.YesNo, msgBoxIcon, SnapIn);
            if (msgBoxResult == CustomMessageBoxResult.OK)
            {
                PropagateToCluster();
            }
        }

        /// <summary>
        /// Reads the current base URI and IIS site id, pre-fills the dialog with them, and on OK
        /// saves the new address and asks the rest of the console to refresh.
        /// </summary>
        void OnChangeBaseURLClicked(object sender, SyncActionEventArgs e)
        {
            long siteId;
            IUtilitiesBL utilitiesBL = IoC.Resolve<IUtilitiesBL>();
            IiisBL iisBL = IoC.Resolve<IiisBL>();
            string uri;
            utilitiesBL.GetBaseHostUri(out uri, out siteId);
            using (var dialog = new MMCDialogHost<ChangeHostnameDialog, ChangeHostnameViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.ClusterNode_Actions_Change_Hostname;
                dialog.ViewModel.SuggestedAddress = uri;
                dialog.ViewModel.ServerAddress = uri;
                // FirstOrDefault leaves the selection null when no site has the stored id.
                dialog.ViewModel.SelectedIISSite = iisBL.GetWebSites().FirstOrDefault(iisSite => iisSite.Id == siteId);
                if (SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                {
                    IClusterConfigurationBL deliveryServicesConfig = IoC.Resolve<IClusterConfigurationBL>();

                    // Updates the host base URL, refreshes this node, then publishes
                    // RequestRefreshEvent with a null payload so other subscribers can reload.
                    deliveryServicesConfig.UpdateHostBaseUrl(dialog.ViewModel.ServerAddress);
                    Refresh(null);
                    EventAggregator.GetEvent<RequestRefreshEvent>().Publish(null);
                }
            }
        }

        private void OnServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            Logger.TraceInfo(@"ClusterNode.OnServiceChanged: {0}", eventArgs.ServiceName);
            // Replaces the summary that ClusterSummary and the action handlers read.
            Context = eventArgs.Payload;

            string uri;
            long siteId;
            // The base URI is fetched on every change; the site id is not used here.
            UtilitiesBl.GetBaseHostUri(out uri, out siteId);
            ViewModel.SetSummary(ClusterSummary, uri);
        }

#endregion

#region Misc stuff

        /// <summary>
        /// Sets up icons for this node.
        /// </summary>
        private void SetupIcon()
        {
            // The 16-pixel image is added to the small image strip, and its returned index serves
            // as both the normal and the selected image.
            var clusterIcon = ImageUtils.GetBitmapFromPackUri(
                "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Cluster_h32bit_16.png");
            var iconIndex = SnapIn.SmallImages.AddStrip(clusterIcon);
            ImageIndex = iconIndex;
            SelectedImageIndex = iconIndex;

            var clusterIconLarge =
                ImageUtils.GetBitmapFromPackUri(
                    "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Cluster_h32bit_32.png");
            // The 32-pixel image goes into the large image strip; its index is not stored.
            SnapIn.LargeImages.AddStrip(clusterIconLarge);
        }

        /// <summary>
        /// Defaults to not-source and an empty name, and keeps them when the local server is not
        /// among the members; serversCount counts every member, including this one.
        /// </summary>
        private void GetPropagationSourceServerInfo(out int serversCount, out bool isSourceServer, out string sourceServerName)
        {
            isSourceServer = false;
            sourceServerName = string.Empty;

            ClusterNodeSummary clusterNodeSummary = (ClusterNodeSummary)Context;
            serversCount = clusterNodeSummary.Members.Count;
 
            var thisClusterMember = clusterNodeSummary.Members.FirstOrDefault(member => member.ServerInfo.Equals(localServer));
            if (thisClusterMember != null)
            {
                isSourceServer = thisClusterMember.IsSourceServer;
                // The name comes from this member's sync state, so it is the last recorded source
                // as seen by the local server.
                sourceServerName = thisClusterMember.SyncState.LastSourceServerName;
            }
        }

        private void PropagateToCluster()
        {        
            // Uses the manual-propagation title and success text; PropagateAfterUpgrade shows the
            // same dialog with upgrade wording.
            DoPropagate(Resources.PropagateToCluster_Message_Title,
                         Resources.PropagateConfigurationDialog_PropagateSuccessful);
        }

        private void PropagateAfterUpgrade()
        {
            DoPropagate(Resources.UpgradePropagationDialog_Title_Text,
                         Resources.UpgradePropagationDialog_SuccessTitle_Text);
        }

        private void DoPropagate(string title, string successTitle)
        {
            // ControlBox = false turns off the title-bar control box on the propagation dialog
            // host.
            using (var dialog = new MMCDialogHost<PropagateConfigurationDialog, PropagateConfigurationViewModel>
                                     {ControlBox = false})
            {
                // Each propagation run gets a fresh controller; only the title strings differ
                // between the manual and post-upgrade paths.
                dialog.ViewModel.Controller = new ClusterPropagateController();
                dialog.ViewModel.Title = title;
                dialog.ViewModel.SuccessTitle = successTitle;
                if (SnapIn.Console.ShowDialog(dialog) == DialogResult.OK)
                {
                    Refresh(null);
                }
            }
        }

        /// <summary>
        /// Gets the cluster icon pack uri source
        /// </summary>
        /// <returns></returns>
        private string GetIconSource()
        {
            // Returns the same 32-pixel image that SetupIcon adds to the large image strip.
            return "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Cluster_h32bit_32.png";
        }

        #endregion
    }
}
