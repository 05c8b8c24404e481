/*
 * Collects an authorizer hostname and an eight-character passcode in an OK/Cancel dialog, joins
 * this server to an existing cluster on a background worker, then reuses the same dialog to show
 * the result. The dialog calls the view model's Initialize once it has loaded, and Initialize
 * hands the view model to its Controller, so Controller must be assigned before the dialog is
 * shown. Validation also triggers the join: when both inputs pass, ValidateInternal starts it, and
 * the started flag stops later validations from starting it again. When the worker finishes,
 * JoinCompleted reads Controller.JoinResponse and either runs the OK command or switches the
 * dialog into a completed display.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;


namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster
{
    /// <summary>
    ///     Interaction logic for JoinClusterDialog.xaml
    /// </summary>
    public partial class JoinClusterDialog : MMCOkCancelDialog<JoinClusterViewModel>
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public JoinClusterDialog()
        {
            InitializeComponent();
            this.InitializeViewModel();           
            // Initialization waits for Loaded, so Controller only has to be set by the time the
            // dialog has loaded, not when it is constructed.
            Loaded += this.StartJoinCluster;            
        }

        private void StartJoinCluster(object sender, RoutedEventArgs routedEventArgs)
        {
            this.ViewModel.Initialize();   
        }

    }

    public class JoinClusterViewModel : ProgressMessageBoxViewModel
    {
        public JoinClusterViewModel(Presentation.Dialogs.CustomMessageBox.IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            Logger.TraceInfo(@"JoinClusterViewModel.ctor: Initializing");
            this.Description = Resources.JoinExistingCluster_Dialog_DescriptionText;
            this.OkText = Resources.JoinExistingCluster_Dialog_OkBtntext;
            this.InfoMessageText = String.Empty;
            // The info message starts empty, and its icon is preset to Error for any message
            // placed there later.
            this.InfoMessageIcon = Icon.Error;
        }

        #region DialogBase Members
        public override void Initialize()
        {
            base.Initialize();
            // Gives the controller a back-reference to this view model; if Controller has not been
            // assigned, this line throws a NullReferenceException.
            this.Controller.ViewModel = this;
            this.ShowHeaderContent = true;
            this.IsBusy = false;
        }
        #endregion DialogBase Members

        public ClusterJoinController Controller { get; set; }

        #region Input fields        
        /// <summary>
        ///  Authorizer Hostname
        /// </summary>
        public string AuthorizerHostname
        {
            get { return this.authorizerHostname; }
            set
            {
                // Assigns and raises PropertyChanged when the stored value is null or empty, or
                // differs under current-culture comparison. Setting "host" twice raises once, but
                // setting "" twice raises twice because an empty stored value always passes the
                // test.
                if (String.IsNullOrEmpty(this.authorizerHostname) || !this.authorizerHostname.Equals(value, StringComparison.CurrentCulture))
                {
                    this.authorizerHostname = value;
                    this.InvokePropertyChanged(@"AuthorizerHostname");
                }
            }
        }

        
        /// <summary>
        ///  Authorizer Passcode
        /// </summary>
        public string AuthorizationPasscode
        {
            get { return this.authorizationPasscode; }
            set
            {
                // Uses the same change test as AuthorizerHostname.
                if (String.IsNullOrEmpty(this.authorizationPasscode) || !this.authorizationPasscode.Equals(value, StringComparison.CurrentCulture))
                {
                    this.authorizationPasscode = value;
                    this.InvokePropertyChanged(@"AuthorizationPasscode");
                }
            }
        }

        /// <summary>
        /// Hides the base property with 'new' and forwards both get and set to it, so code typed as
        /// the base class sees the same value.
        /// </summary>
        public new bool IsBusy
        {
            get { return base.IsBusy; }
            set { base.IsBusy = value; }
        }
        #endregion Input Fields

        #region Validation and Join
        /// <summary>
        /// Validates the host name and passcode.
        /// If valid, disable okbutton and invoke Start Join
        /// <see cref="StartJoin" />
        /// </summary>
        protected override void ValidateInternal()
        {
            // Once a join has started, validation reports valid without checking the inputs again,
            // so the join cannot be launched a second time.
            if (this.started)
            {
                this.IsValid = true;
                return;
            }

            this.IsValid = false;
            // Uri.CheckHostName returns Unknown for null, empty or anything that is not a DNS name
            // or an IPv4 or IPv6 address. For example, "srv01.corp" passes and "bad host" fails.
            if (Uri.CheckHostName(this.AuthorizerHostname) == UriHostNameType.Unknown)
            {                
                this.InvalidReason = Resources.Hostname_Invalid_Entry_Prompt;
                return;
            }
            // Only the length is checked, so "abc12345" passes and "1234567" fails.
            if (String.IsNullOrEmpty(this.authorizationPasscode) || this.authorizationPasscode.Length != 8)
            {                
                this.InvalidReason = Resources.Passcode_Invalid_Entry_Prompt;
                return;
            }

            this.InvalidReason = String.Empty;
            // Passing validation launches the join. IsValid stays false here and only becomes true
            // through the started branch on a later validation.
            this.StartJoin();            
        }

        protected override void SaveChangesInternal()
        {
        }

        /// <summary>
        /// Asyncly start the joining to cluster 
        /// Invokes <see cref="ClusterJoinController.DoJoinCluster" /> to do the actual work
        /// </summary>
        private void StartJoin()
        {
            Logger.TraceInfo("JoinClusterViewModel.StartJoin");
            // Disabling OK and setting started before the worker runs means a click or
            // revalidation during the join cannot start a second worker.
            this.OkButtonEnabled = false;
            this.started = true;

            BackgroundWorker joinCluster = new BackgroundWorker();
            // DoWork runs on a thread-pool thread. The result is not passed through e.Result;
            // JoinCompleted reads it from Controller.JoinResponse.
            joinCluster.DoWork += (sender, e) => this.Controller.DoJoinCluster(this.AuthorizerHostname, this.AuthorizationPasscode);
            joinCluster.RunWorkerCompleted += this.JoinCompleted;
            joinCluster.RunWorkerAsync();
        }
        #endregion


        private void JoinCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.TraceInfo("JoinClusterViewModel.JoinCompleted: Status = {0}", this.Controller.JoinResponse.Status);
           
            // On Success the OK command runs, through the Dispatcher when one is available.
            if (this.Controller.JoinResponse.Status == ClusterService.Contract.ClusterJoinStatus.Success)
            {
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke((Action)delegate()
                                                       {
                                                           this.OkCommand.Execute(null);
                                                       });
                }
                else
                {
                    this.OkCommand.Execute(null);
                }

                return;
            }
            // Any other status turns the dialog into a completed display: the header is hidden, OK
            // is relabelled and re-enabled, and IsValid is forced true so OK is accepted.
            this.Title = null;
            this.Description = null;
            this.ShowHeaderContent = false;
            this.OkText = Presentation.Properties.Resources.OkCancelViewModel_OkCancelViewModel_OK;            
            this.IsBusy = false;
            this.IsValid = true;
            this.IsCompleted = true;
            this.OkButtonEnabled = true;
            
            if (this.Controller.JoinResponse.Status == ClusterService.Contract.ClusterJoinStatus.AlreadyInCluster)
            {
                this.CompletedTitle = Resources.JoinExistingClusterDialog_CompletedTitle;
                
                // AlreadyInCluster gives a warning when the configuration download failed, and
                // otherwise an information message that includes the local machine name.
                if (this.Controller.ReceiveConfigurationErrored)
                {
                    this.CompletedIcon = Icon.Warning;
                    this.CompletedMessage = Resources.JoinExistingClusterDialog_ConfigDownloadFailed;
                }
                else
                {
                    var utilitiesBl = IoC.Resolve<Utils.PowerShell.Interfaces.IUtilitiesBL>();
                    var localServerInfo = utilitiesBl.LocalServer;
                    this.CompletedIcon = Icon.Information;
                    this.CompletedMessage = String.Format(Resources.JoinExistingClusterDialog_CompletedMessage, localServerInfo.MachineName);
                }
            }
            else
            {
                // Every remaining status shows the controller's StatusMessage as an error.
                this.CompletedTitle = Resources.JoinCluster_ErrorDialog_HeaderText;
                this.CompletedMessage = this.Controller.JoinResponse.StatusMessage;
                this.CompletedIcon = Icon.Error;
            }
        }
     
        #region Private Field
        private string authorizerHostname;

        private string authorizationPasscode;

        /// <summary>
        /// Set once in StartJoin and never cleared in this class.
        /// </summary>
        private bool started;

        #endregion Private Fields
    }
}
