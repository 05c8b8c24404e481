namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ClientInterfaceSettings
{
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class ClientInterfaceSettingsViewModel : WebReceiverPageViewModelBase
    {
        #region Private Fields

        private bool autoLaunchDesktop;
        private bool desktopViewer;
        private bool nativeConfig;
        private int multiClickTimeout;
        private ClientViewOption selectedClientViewOption;
        private DefaultClientView selectedDefaultClientView;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInterfaceSettingsViewModel"/> class.
        /// </summary>
        public ClientInterfaceSettingsViewModel()
        {
            // The lists are built once and never replaced, so selections must be items from these
            // same lists for the combo boxes to match them.
            this.ClientViewOptions = new List<ClientViewOption>
            {
                new ClientViewOption(ViewOption.Apps),
                new ClientViewOption(ViewOption.Desktops),
                new ClientViewOption(ViewOption.All)
            };

            this.DefaultClientViews = new List<DefaultClientView>
            {
                new DefaultClientView(DefaultView.Auto),
                new DefaultClientView(DefaultView.Apps),
                new DefaultClientView(DefaultView.Desktops)
            };
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the list of client view options.
        /// </summary>
        public List<ClientViewOption> ClientViewOptions { get; private set; }

        /// <summary>
        /// Gets the list of default client views.
        /// </summary>
        public List<DefaultClientView> DefaultClientViews { get; private set; }

        /// <summary>
        /// Gets or sets the currently selected client view option.
        /// </summary>
        public ClientViewOption SelectedClientViewOption
        {
            get
            {
                return this.selectedClientViewOption;
            }

            set
            {
                this.selectedClientViewOption = value;
                this.OnPropertyChanged("SelectedClientViewOption");
                // Picking a view option always overwrites the default view, so a default view must
                // be set after the view option, never before.
                this.SetDefaultView();
            }
        }

        /// <summary>
        /// Gets or sets the currently selected default client view.
        /// </summary>
        public DefaultClientView SelectedDefaultClientView
        {
            get
            {
                return this.selectedDefaultClientView;
            }

            set
            {
                this.selectedDefaultClientView = value;
                this.OnPropertyChanged("SelectedDefaultClientView");
            }
        }

        /// <summary>
        /// Gets or sets the Multi click timeout value.
        /// </summary>
        public int MultiClickTimeout
        {
            get
            {
                return this.multiClickTimeout;
            }

            set
            {
                if (this.multiClickTimeout != value)
                {
                    this.multiClickTimeout = value;
                    this.OnPropertyChanged("MultiClickTimeout");
                }
            }
        }

        /// <summary>
        /// Gets or sets the native config.
        /// </summary>
        public bool NativeConfig
        {
            get
            {
                return this.nativeConfig;
            }

            set
            {
                if (this.nativeConfig != value)
                {
                    this.nativeConfig = value;
                    this.OnPropertyChanged("NativeConfig");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic launch desktop].
        /// </summary>
        /// <value><c>true</c> if [automatic launch desktop]; otherwise, <c>false</c>.</value>
        public bool AutoLaunchDesktop
        {
            get
            {
                return this.autoLaunchDesktop;
            }

            set
            {
                if (this.autoLaunchDesktop != value)
                {
                    this.autoLaunchDesktop = value;
                    this.OnPropertyChanged("AutoLaunchDesktop");
                }
            }
        }

        /// <summary>
        /// Gets or sets the desktop viewer.
        /// </summary>
        public bool DesktopViewer
        {
            get
            {
                return this.desktopViewer;
            }

            set
            {
                if (this.desktopViewer != value)
                {
                    this.desktopViewer = value;
                    this.OnPropertyChanged("DesktopViewer");
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates is valid flags.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            this.IsValid = true;
            this.InvalidReason = string.Empty;

            // Accepts only 1 to 60 inclusive; for example 0 and 61 both fail with the resource
            // message.
            if ((this.MultiClickTimeout > 60) || (this.MultiClickTimeout < 1))
            {
                this.IsValid = false;
                this.InvalidReason = Properties.Resources.ClientInterfaceSettings_Page_ValidationError_MulticlickTimeout;
            }
        }

        /// <summary>
        /// This is called when the WebReceiver is set.
        /// It updates the properties from the settings of the new WebReceiver.
        /// </summary>
        protected override void OnSetWebReceiver()
        {
            this.AutoLaunchDesktop = this.WebReceiverSiteSummary.AutoLaunchDesktop;
            this.DesktopViewer = this.WebReceiverSiteSummary.DesktopViewer;
            this.NativeConfig = this.WebReceiverSiteSummary.NativeConfig;
            this.MultiClickTimeout = this.WebReceiverSiteSummary.MultiClickTimeout;

            // Order matters here. Setting the view option resets the default view, so the stored
            // default view is applied after it. A stored value missing from the list gives null,
            // and later reads of ViewOption then throw.
            this.SelectedClientViewOption = this.ClientViewOptions.FirstOrDefault(option => option.ViewOption == this.WebReceiverSiteSummary.ViewOption);
            this.SelectedDefaultClientView = this.DefaultClientViews.FirstOrDefault(view => view.DefaultView == this.WebReceiverSiteSummary.DefaultView);
        }

        /// <summary>
        /// Save any changes made through the UI.
        /// </summary>
        public override void SaveChanges()
        {
            this.DoSaveChanges(this.WebReceiverSiteSummary);
        }

        /// <summary>
        /// Applies the changes to the specified site.
        /// </summary>
        /// <param name="siteSummary">Site to apply the setting on.</param>
        public override void SaveChanges(SiteSummaryBase siteSummary)
        {
            this.DoSaveChanges(siteSummary);
        }

        /// <summary>
        /// Actually performs the logic to save changes to the specified WebReceiver.
        /// </summary>
        /// <param name="siteSummary">Site to apply the settings to.</param>
        private void DoSaveChanges(SiteSummaryBase siteSummary)
        {
            // Both selections must be non-null here, because the log line and the save below read
            // their members directly.
            Logger.TraceInfo("ClientInterfaceSettingsViewModel.DoSaveChanges: [Setting AutoLaunchDesktop : {0}] [DesktopViewer : {1}] [SeparateAppsAndDesktop : {2}] [DefaultView : {3}] [MultiClickTimeout : {4}]", this.AutoLaunchDesktop, this.DesktopViewer, this.SelectedClientViewOption.ViewOption, this.SelectedDefaultClientView.DefaultView, this.MultiClickTimeout);

            WebReceiversBL.SetClientInterfaceSettings(siteSummary.IISSiteDetails, this.AutoLaunchDesktop, this.DesktopViewer, this.NativeConfig, this.SelectedClientViewOption.ViewOption, this.SelectedDefaultClientView.DefaultView, this.MultiClickTimeout);

            // Only a WebReceiverSiteSummary copy is updated in memory; other site summary types
            // only receive the call above.
            var receiverSiteSummary = siteSummary as WebReceiverSiteSummary;
            if (receiverSiteSummary != null)
            {
                receiverSiteSummary.AutoLaunchDesktop = this.AutoLaunchDesktop;
                receiverSiteSummary.DefaultView = this.SelectedDefaultClientView.DefaultView;
                receiverSiteSummary.ViewOption = this.SelectedClientViewOption.ViewOption;
                receiverSiteSummary.DesktopViewer = this.DesktopViewer;
                receiverSiteSummary.NativeConfig = this.NativeConfig;
                receiverSiteSummary.MultiClickTimeout = this.MultiClickTimeout;
            }
        }

        /// <summary>
        /// Sets the default view based on the selected client view option.
        /// </summary>
        private void SetDefaultView()
        {
            // With a null selection this throws. A view option outside these cases leaves the
            // default view unchanged.
            switch (this.SelectedClientViewOption.ViewOption)
            {
                case ViewOption.Apps:
                    {
                        this.SelectedDefaultClientView = this.DefaultClientViews.FirstOrDefault(x => x.DefaultView.Equals(DefaultView.Apps));
                    }

                    break;

                case ViewOption.Desktops:
                    {
                        this.SelectedDefaultClientView = this.DefaultClientViews.FirstOrDefault(x => x.DefaultView.Equals(DefaultView.Desktops));
                    }

                    break;

                case ViewOption.All:
                    {
                        this.SelectedDefaultClientView = this.DefaultClientViews.FirstOrDefault(x => x.DefaultView.Equals(DefaultView.Auto));
                    }

                    break;
            }
        }
        #endregion

        #region Public Page Text Properties

        /// <summary>
        /// Gets the page's DisplayName.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Properties.Resources.ClientInterfaceSettings_Page_Name;
            }
        }

        /// <summary>
        /// Gets the true Page title which appears in the content area of the form
        /// (i.e. not the tab).
        /// </summary>
        public override string TitleText
        {
            get
            {
                return Properties.Resources.ClientInterfaceSettings_Page_Title;
            }
        }

        /// <summary>
        /// Gets the page descriptional text - this will appear under the Title text.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return Properties.Resources.ClientInterfaceSettings_Page_Description;
            }
        }

        #endregion
    }
}
