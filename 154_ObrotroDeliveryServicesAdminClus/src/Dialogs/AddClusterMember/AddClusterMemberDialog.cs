namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
    using Obrotro.DeliveryServices.ClusterService.Contract;

    /// <summary>
    /// Adds a server to the group: shows this server's name and passcode for the joining server to
    /// enter, then the join's and the propagation's progress. The join starts once the dialog is shown.
    /// </summary>
    public partial class AddClusterMemberDialog : MMCOkCancelDialog<AddClusterMemberViewModel>
    {
        public AddClusterMemberDialog()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
            ((DialogViewModelBase)this.ViewModel).Dispatcher = this.Dispatcher;
            this.Loaded += this.StartAddClusterMember;
        }

        private void StartAddClusterMember(object sender, RoutedEventArgs routedEventArgs)
        {
            this.ViewModel.Initialize();
        }
    }

    /// <summary>
    /// Runs the Controller's join in the background (Controller has to be assigned before Initialize);
    /// Cancel stops the join service. The outcome is read from Controller.JoinStatus.
    /// </summary>
    public class AddClusterMemberViewModel : ProgressMessageBoxViewModel, IPropagationProgressDetails
    {
        private string authorizationPasscode;
        private string authorizerHostname;
        private string eventMessage;
        private bool isInProgress;

        public AddClusterMemberViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.WindowTitle = Resources.AddClusterMemberDialog_TitleText;
            this.Title = Resources.AddClusterMemberDialog_HeaderText;
            this.Description = Resources.AddClusterMemberDialog_DescriptionText;
            this.PropagationProgressDetails = new PropagationProgressViewModel { ShowColumnTitles = true };
            this.PropagationProgressDetails.PropertyChanged += (sender, e) => this.ProgressPercent = this.PropagationProgressDetails.ProgressPercent;
            this.ShowHeaderContent = true;
        }

        public ClusterAddController Controller { get; set; }

        public PropagationProgressViewModel PropagationProgressDetails { get; private set; }

        public string AuthorizationPasscode
        {
            get { return this.authorizationPasscode; }
            set { this.authorizationPasscode = value; this.InvokePropertyChanged("AuthorizationPasscode"); }
        }

        public string AuthorizerHostname
        {
            get { return this.authorizerHostname; }
            set { this.authorizerHostname = value; this.InvokePropertyChanged("AuthorizerHostname"); }
        }

        public string EventMessage
        {
            get { return this.eventMessage; }
            set { this.eventMessage = value; this.InvokePropertyChanged("EventMessage"); }
        }

        /// <summary>True while the passcode is shown and the join waits for the other server.</summary>
        public bool IsInProgress
        {
            get { return this.isInProgress; }
            set { this.isInProgress = value; this.InvokePropertyChanged("IsInProgress"); }
        }

        public override void Initialize()
        {
            base.Initialize();
            this.Controller.ViewModel = this;
            this.IsBusy = false;
            this.DoBackgroundWork(this.Controller.DoAddClusterMember, this.AddCompleted);
        }

        private void AddCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.InProgress = false;
            this.IsInProgress = false;
            this.IsCompleted = true;
            this.Title = null;
            this.Description = null;

            if (e.Error == null && this.Controller.JoinStatus.Status == ClusterJoinStatus.JoinSuccess)
            {
                this.CompletedIcon = this.PropagationProgressDetails.IsErrored ? Icon.Warning : Icon.Success;
                this.CompletedTitle = Resources.AddClusterMemberDialog_AddSuccessful;
                this.CompletedMessage = this.PropagationProgressDetails.IsErrored ? Resources.AddClusterMemberDialog_PropagationFailed : null;
            }
            else
            {
                this.CompletedIcon = Icon.Validation_Error;
                this.CompletedTitle = Resources.AddClusterMemberDialog_Failure_Title;
                this.CompletedMessage = e.Error != null ? e.Error.Message
                    : (this.Controller.JoinStatus.StatusMessage ?? Resources.AddClusterMemberDialog_Failure_Message);
            }
        }

        protected override void CancelInternal(object sender, DoWorkEventArgs args)
        {
            this.Controller.StopJoinService();
            base.CancelInternal(sender, args);
        }
    }
}
