/*
 * Lets the user pick cluster members to remove and then removes them. PopulateMembersList builds
 * one checkbox row per member, with the local server shown but disabled. Each row is a
 * ClusterMemberData that calls back into its parent view model when its check state changes, and
 * the parent keeps a selected list that drives the OK button. On OK, ValidateInternal asks for
 * confirmation first; SaveChangesInternal then runs a RemoveMemberServer deployment for each
 * selected hostname and records IsRemoved and RemovedCount.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.RemoveClusterMember
{
    using Obrotro.Console.CommonControls;
    using Obrotro.DeliveryServices.Admin.Cluster.Model;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Framework.Utilities;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    // dialog
    public partial class RemoveClusterMemberDialog : MMCOkCancelDialog<RemoveClusterMemberViewModel>
    {
        public RemoveClusterMemberDialog()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }

    // Dialog View Model
    public class RemoveClusterMemberViewModel : DialogViewModelBase
    {
        /// <summary>
        /// memberList backs the bound rows, and selectedMemberList holds the checked subset of
        /// them. isOkToRemove carries the confirmation answer from ValidateInternal to
        /// SaveChangesInternal.
        /// </summary>
        private readonly ObservableCollection<ClusterMemberData> memberList = new ObservableCollection<ClusterMemberData>();
        private readonly List<ClusterMemberData> selectedMemberList = new List<ClusterMemberData>();
        private bool isOkToRemove = false;
        public bool IsRemoved { get; private set; }
        public ObservableCollection<ClusterMemberData> ClusterMemberItems { get { return this.memberList; } }
        public int RemovedCount { get; private set; }

        public RemoveClusterMemberViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Logger.TraceInfo("Initializing RemoveClusterMemberViewModel.");
            this.OkText = Resources.RemoveClusterMemberDialog_OkBtnText;
            this.OkButtonEnabled = false;
        }

        #region Initialization

        /// <summary>
        /// A null list is only logged, and any rows already shown are kept. Otherwise both lists
        /// are rebuilt, so calling this again replaces the rows and clears the selection.
        /// </summary>
        public void PopulateMembersList(List<ClusterMember> clusterMembers)
        {
            Logger.TraceInfo("PopulateMembersList called");
            if (clusterMembers == null)
            {
                Logger.TraceInfo("clusterMembers list is (null)");
                return;
            }

            this.memberList.Clear();
            this.selectedMemberList.Clear();

            var localServerName = ServerInfo.LocalServer;
            foreach (var member in clusterMembers)
            {
                // IsChecked is set in the initializer, while ParentViewModel is already assigned,
                // so the parent may receive a check-changed callback during construction.
                var item = new ClusterMemberData {ParentViewModel = this, IsChecked = false};
                // The local server's row gets the "this server" display format and is disabled so
                // it cannot be selected. Its ServerName is left unset.
                if (member.ServerInfo.Equals(localServerName))
                {
                    item.Hostname = string.Format(Resources.RemoveDialogListThisServerFormat, member.ServerInfo.Hostname);
                    item.IsEnabled = false;
                }
                else
                {
                    item.Hostname = member.ServerInfo.Hostname;
                    item.ServerName = member.ServerInfo.MachineName;
                    item.IsEnabled = true;
                }
                this.memberList.Add(item);
                Logger.TraceInfo("{0} Added to the member list", member.ServerInfo.Hostname);
            }
        }

        #endregion

        #region Event listeners-event handlers

        //Event to notify if checkbox is checked/unchecked.
        internal void OnItemCheckedChanged(ClusterMemberData changedItem)
        {
            // Keeps the selection in step with the row, then enables OK only while at least one
            // member is selected.
            Logger.TraceInfo("{0} Selected", changedItem);
            this.UpdateSelectedMembersList(changedItem);
            this.OkButtonEnabled = this.selectedMemberList.Count > 0;
        }

        #endregion

        #region Member Remove methods

        protected override void SaveChangesInternal()
        {
            // When the confirmation was declined, IsRemoved is set to true with RemovedCount 0 and
            // nothing is deployed.
            if (!isOkToRemove)
            {
                this.IsRemoved = true;
                this.RemovedCount = 0;
                return;
            }
            // If there are no members to remove there is no point in going further.
            this.RemovedCount = this.selectedMemberList.Count;
            if (this.RemovedCount > 0)
            {
                try
                {
                    //Removing the members from the Cluster.
                    foreach (ClusterMemberData clusterMemberDetails in this.selectedMemberList)
                    {
                        // Each removal is keyed by the row's Hostname. Members are processed one
                        // at a time, so an exception stops the remaining removals.
                        var removeMemberServer = new RemoveMemberServer(clusterMemberDetails.Hostname);
                        removeMemberServer.Deploy();
                    }
                    this.IsRemoved = true;
                }
                catch (Exception ex)
                {
                    // A failure is only logged. IsRemoved is not set to true by this path.
                    Logger.LogException(ex, Resources.RemoveClusterMemberDialog_TitleText);
                }
                finally
                {
                    // The confirmation is consumed whether removal succeeded or failed, so a later
                    // save needs a fresh confirmation.
                    isOkToRemove = false;
                }
            }
        }

        protected override void ValidateInternal()
        {
            // Validation always succeeds; the only gate is the OK/Cancel confirmation box, whose
            // answer is stored for SaveChangesInternal.
            this.IsValid = true;
            isOkToRemove = this.MessageBoxProvider.Show(Resources.RemoveClusterMemberConfirmationDialog_Text,
                Resources.RemoveClusterMemberDialog_DescriptionText,
                Resources.RemoveClusterMemberDialog_TitleText,
                CustomMessageBoxButton.OKCancel,
                CustomMessageBoxIcon.Warning) == CustomMessageBoxResult.OK;
        }

        /// <summary>
        /// Checked rows are added unless a row with the same hostname, compared case-insensitively,
        /// is already selected. Unchecked rows are removed by the list's equality check. Exceptions
        /// are traced and swallowed, so the selection may not change.
        /// </summary>
        private void UpdateSelectedMembersList(ClusterMemberData changedItem)
        {
            try
            {
                if(changedItem == null)
                { 
                    return; 
                }
                // Checking if the check box is checked or unchecked
                // if it is checked then add the item to the selectedlist
                // if the item is already present in the selected list
                // if item is unchecked then remove the item from the selected list
                if (changedItem.IsChecked == true)
                {
                    if (this.selectedMemberList.Find(member => member.Hostname.Equals(changedItem.Hostname, StringComparison.CurrentCultureIgnoreCase)) == null)
                    {
                        this.selectedMemberList.Add(changedItem);
                    }
                }
                else
                {
                    this.selectedMemberList.Remove(changedItem);
                }
            }
            catch (System.Exception ex)
            {
                Logger.TraceException(ex, " Exception in UpdateSelectedMembersList");
            }
        }

        #endregion
    }

    //Class that provides data for binding to the cluster members
    public class ClusterMemberData : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Hostname is both the displayed text and the key used for de-duplication and removal.
        /// </summary>
        private string hostname;
        private string serverName;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Hostname
        {
            get
            {
                return this.hostname;
            }
            set
            {
                this.hostname = value;
                this.OnPropertyChanged("Hostname");
            }
        }

        public string ServerName
        {
            get
            {
                return this.serverName;
            }
            set
            {
                this.serverName = value;
                this.OnPropertyChanged("ServerName");
            }
        }

        /// <summary>
        /// Optional back-reference. Without it, check changes still raise PropertyChanged but do
        /// not update any selection.
        /// </summary>
        public RemoveClusterMemberViewModel ParentViewModel { get; set; }

        // This property changed event handler is used to notify the dialog view model 
        // whether the check box is checked/unchecked.
        protected override void OnIsCheckedChangedViaProperty()
        {
            // The parent is notified before PropertyChanged for IsChecked is raised, so the
            // parent's selection and OK state are already updated when bindings refresh.
            if (ParentViewModel != null)
            {
                Trace.WriteLine(string.Format("Checked changed notification being published for item: {0}", this.Hostname));
                this.ParentViewModel.OnItemCheckedChanged(this);
            }
            OnPropertyChanged("IsChecked");
        }

        [Localizable(false)]
        public override string ToString()
        {
            // Used in the trace output of OnItemCheckedChanged.
            return string.Format("Hostname: {0}; IsSelected: {1}; IsEnabled: {2}", this.Hostname, this.IsChecked, this.IsEnabled);
        }

        /// <summary>
        /// Raises this class's own PropertyChanged event, which Hostname, ServerName and IsChecked
        /// changes use.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
