/*
 * Holds the workspace control settings of a web receiver site for a wizard page. OnSetWebReceiver
 * loads the settings from the site summary, and the property setters raise change notifications
 * and keep dependent values in step. DoSaveChanges sends the settings to the web receivers
 * business layer and copies them back into the summary when it is a WebReceiverSiteSummary.
 * Enabling or disabling workspace control resets the other three flags, so the order in which the
 * settings are assigned matters.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.WorkspaceControl
{
    using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.StoreFront.Model.ReceiverForWeb;

    public class WorkspaceControlViewModel : WebReceiverPageViewModelBase
    {
        private bool isWorkspaceControlEnabled;
        private bool autoReconnectAtLogon;
        /// <summary>
        /// This backing field should change only through LogoffAction so that the tooltip follows
        /// it.
        /// </summary>
        private LogoffAction logoffAction;
        private bool showReconnectButton;
        private bool showDisconnectButton;
        private string logOffActionTooltip;

        public WorkspaceControlViewModel()
        {
            // Set through the property so that, when the value changes, the setter also fills
            // LogOffActionTooltip.
            LogoffAction = LogoffAction.None;
        }

        public LogoffAction LogoffAction
        {
            get { return logoffAction; }
            set
            {
                if (logoffAction != value)
                {
                    logoffAction = value;
                    OnPropertyChanged("LogoffAction");
                    // Keeps the tooltip matched to the action; the tooltip raises its own
                    // notification.
                    SetLogOffActionTooltip(logoffAction);
                }
            }
        }

        public string LogOffActionTooltip
        {
            get { return logOffActionTooltip; }
            set
            {
                logOffActionTooltip = value;
                // Raises a notification on every assignment, even when the text is unchanged,
                // unlike the other setters.
                OnPropertyChanged("LogOffActionTooltip");
            }
        }

        public bool IsWorkspaceControlEnabled
        {
            get
            {
                return isWorkspaceControlEnabled;
            }

            set
            {
                if (isWorkspaceControlEnabled != value)
                {
                    // Dependent flags are reset before the flag itself is stored. Changing from
                    // false to true gives AutoReconnectAtLogon true with both buttons hidden, and
                    // changing from true to false clears all three. Setting the same value again
                    // changes nothing.
                    if (value == false)
                    {
                        AutoReconnectAtLogon = false;
                        ShowDisconnectButton = false;
                        ShowReconnectButton = false;
                    }
                    else
                    {
                        AutoReconnectAtLogon = true;
                        ShowDisconnectButton = false;
                        ShowReconnectButton = false;
                    }

                    isWorkspaceControlEnabled = value;
                    OnPropertyChanged("IsWorkspaceControlEnabled");
                }
            }
        }

        public bool AutoReconnectAtLogon
        {
            get
            {
                return autoReconnectAtLogon;
            }

            set
            {
                if (autoReconnectAtLogon != value)
                {
                    autoReconnectAtLogon = value;
                    OnPropertyChanged("AutoReconnectAtLogon");
                }
            }
        }

        public bool ShowReconnectButton
        {
            get
            {
                return showReconnectButton;
            }

            set
            {
                if (showReconnectButton != value)
                {
                    showReconnectButton = value;
                    OnPropertyChanged("ShowReconnectButton");
                }
            }
        }

        public bool ShowDisconnectButton
        {
            get
            {
                return showDisconnectButton;
            }

            set
            {
                if (showDisconnectButton != value)
                {
                    showDisconnectButton = value;
                    OnPropertyChanged("ShowDisconnectButton");
                }
            }
        }

        public override void UpdateIsValidFlags()
        {
            // The page is always valid with an empty reason; no combination of settings is
            // rejected.
            IsValid = true;
            InvalidReason = string.Empty;
        }

        /// <summary>
        /// Update settings retrieved from the site summary.
        /// </summary>
        protected override void OnSetWebReceiver()
        {
            // Assigned first because its setter overwrites the three flags below, whose summary
            // values then replace those defaults. If the flag is already equal, its setter does
            // nothing and the flags are simply loaded.
            this.IsWorkspaceControlEnabled = WebReceiverSiteSummary.IsWorkspaceControlEnabled;
            this.AutoReconnectAtLogon = WebReceiverSiteSummary.AutoReconnectAtLogon;
            this.ShowReconnectButton = WebReceiverSiteSummary.ShowReconnectButton;
            this.ShowDisconnectButton = WebReceiverSiteSummary.ShowDisconnectButton;
            LogoffAction = WebReceiverSiteSummary.LogoffAction;
        }

        public override void SaveChanges()
        {
            // Saves against the summary last set by SetWebReceiver.
            this.DoSaveChanges(WebReceiverSiteSummary);
        }

        public override void SaveChanges(Utils.SiteSummaryBase siteSummary)
        {
            // Saves against a summary supplied by the caller instead of the stored one.
            this.DoSaveChanges(siteSummary);
        }

        private void DoSaveChanges(SiteSummaryBase siteSummary)
        {
            // siteSummary must not be null, because its IISSiteDetails is read. The field and
            // property values passed here are the same, since each property returns its own field.
            WebReceiversBL.UpdateWorkspaceControlSettings(siteSummary.IISSiteDetails, IsWorkspaceControlEnabled, autoReconnectAtLogon, logoffAction, showReconnectButton,showDisconnectButton);

            // Only a WebReceiverSiteSummary is updated in memory, so the stored summary stays in
            // step with what was written. Other summary types get only the business layer call.
            WebReceiverSiteSummary additional = siteSummary as WebReceiverSiteSummary;
            if (additional != null)
            {
                additional.IsWorkspaceControlEnabled = IsWorkspaceControlEnabled;
                additional.AutoReconnectAtLogon = AutoReconnectAtLogon;
                additional.LogoffAction = LogoffAction;
                additional.ShowReconnectButton = ShowReconnectButton;
                additional.ShowDisconnectButton = ShowDisconnectButton;
            }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.ConfigureWorkspaceControl_Page_DisplayName; }
        }

        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        public override string TitleText
        {
            get { return Resources.ConfigureWorkspaceControl_Page_Title; }
        }

        /// <summary>
        /// Gets the description of the page.
        /// </summary>
        public override string DescriptionText
        {
            get { return Resources.ConfigureWorkspaceControl_Page_Description; }
        }

        private void SetLogOffActionTooltip(LogoffAction action)
        {
            // Disconnect and Terminate get their own tooltips; None, and any other value, falls
            // through to the last branch.
            if (action == LogoffAction.Disconnect)
            {
                LogOffActionTooltip =
                    Resources.ConfigureWorkspaceControl_LogoffActionTypesTooltip_Disconnect;
            }
            else if (action == LogoffAction.Terminate)
            {
                LogOffActionTooltip =
                    Resources.ConfigureWorkspaceControl_LogoffActionTypesTooltip_Terminate;
            }
            else // none
            {
                LogOffActionTooltip =
                    Resources.ConfigureWorkspaceControl_LogoffActionTypesTooltip_None;
            }
        
        }
    }
}
