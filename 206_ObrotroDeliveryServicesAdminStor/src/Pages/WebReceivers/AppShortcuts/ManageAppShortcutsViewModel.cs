/*
 * View model for editing the list of trusted URLs for a web receiver's app shortcuts, used through
 * the add/edit/remove list commands. The URLs are held in an observable collection whose change
 * handler recomputes two flags. ShouldEnableAppLinks is true when any URL is present, and
 * ShouldDisplayWarning is true when any URL uses plain http. OnSetWebReceiver loads the URLs and
 * the optional view URL from the site summary; a non-empty view URL creates a command that opens
 * it in an external process. SaveChanges writes the list through WebReceiversBL and mirrors it
 * into the site summary, or removes the trusted URLs when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Presentation.Commands;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts
{
    public class ManageAppShortcutsViewModel 
        : WebReceiverPageViewModelBase, IAddEditRemoveListViewModel<string>
    {
        #region Fields 

        private string selectedItem;
        private bool shouldDisplayWarning;
        private bool shouldEnableAppLinks;
        /// <summary>
        /// Backing store exposed through Items; it is readonly so the CollectionChanged
        /// subscription made in the constructor stays attached for the object's lifetime.
        /// </summary>
        private readonly ObservableCollection<string> trustedUrls = new ObservableCollection<string>();
        ICommand navigateToUrlCommand;
        private string appShortcutsViewUrl;

        #endregion Fields

        #region Constructor

        public ManageAppShortcutsViewModel()
        {
            // Subscribing here means the flags are recomputed by every add, remove, edit and
            // Clear, including the reload in OnSetWebReceiver.
            this.trustedUrls.CollectionChanged += this.OnCollectionChanged;
        }

        #endregion Constructor

        #region IAddEditViewModel<string>

        public bool ShouldDisplayWarning
        {
            get
            {
                return this.shouldDisplayWarning;
            }
            set
            {
                if (this.shouldDisplayWarning != value)
                {
                    this.shouldDisplayWarning = value;
                    OnPropertyChanged("ShouldDisplayWarning");
                }
            }
        }

        public bool ShouldEnableAppLinks
        {
            get
            {
                return this.shouldEnableAppLinks;
            }
            set
            {
                if (this.shouldEnableAppLinks != value)
                {
                    this.shouldEnableAppLinks = value;
                    OnPropertyChanged("ShouldEnableAppLinks");
                }
            }
        }

        public string SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                return !string.IsNullOrEmpty(this.SelectedItem);
            }
        }

        public System.Collections.ObjectModel.Collection<string> Items
        {
            get
            {
                return this.trustedUrls;
            }
        }

        #endregion IAddEditViewModel<string>

        #region Commands

        /// <summary>
        /// Each access builds a new command bound to this view model; the command instances keep no
        /// state of their own between uses.
        /// </summary>
        public ICommand AddTrustedUrl
        {
            get
            {
                return new AddTrustedUrlCommand(this);
            }
        }

        public ICommand EditTrustedUrl
        {
            get
            {
                return new EditTrustedUrlCommand(this);
            }
        }

        public ICommand RemoveTrustedUrl
        {
            get
            {
                return new RemoveCommand<string>(this);
            }
        }

        #endregion Commands

        #region Public Properties
        public ICommand NavigateToUrlCommand
        {
            get { return this.navigateToUrlCommand; }
            // Only the private AppShortcutsViewUrl setter assigns this, and change notification
            // lets bound buttons pick up the new command.
            private set
            {
                if (navigateToUrlCommand != value)
                {
                    navigateToUrlCommand = value;
                    OnPropertyChanged("NavigateToUrlCommand");
                }
            }
        }

        #endregion Public Properties

        #region Private Properties

        ////The Url registered to navigate to. If Null, navigation disabled
        private string AppShortcutsViewUrl
        {
            get { return this.appShortcutsViewUrl; }
            set
            {
                this.appShortcutsViewUrl = value;
                if (!string.IsNullOrEmpty(this.appShortcutsViewUrl))
                {
                    // The lambda reads AppShortcutsViewUrl when it runs, not when it is created,
                    // so it always opens the latest URL; an empty value leaves any earlier command
                    // in place.
                    this.NavigateToUrlCommand = new DelegateCommand<object>((_) => NavigateToUrl(this.AppShortcutsViewUrl));
                }
            }
        }

        #endregion Private Properties

        #region Private Methods

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset first so an emptied list never keeps a stale warning.
            this.ShouldDisplayWarning = false;
            if (this.Items == null || this.Items.Count <= 0)
            {
                Logger.TraceInfo("OnCollectionChanged: Newitems list is (null)");
                this.ShouldEnableAppLinks = false;
                return;
            }
            
            this.ShouldEnableAppLinks = true;
            foreach (var item in this.Items)
            {
                Logger.TraceInfo("Item: {0}", item);
            }

            Uri httpUrl = this.Items
                .Select(newUrl => new Uri(newUrl))
                .FirstOrDefault(x => x.Scheme == Uri.UriSchemeHttp);
            if (httpUrl != null)
            {
                this.ShouldDisplayWarning = true;
            }

            Logger.TraceInfo("OnCollectionChanged: HttpUrl is '{0}' and ShouldDisplayWarning is '{1}'", httpUrl, this.ShouldDisplayWarning);
        }

        /// <summary>
        /// Hands the URL to the shell through Process.Start so the default handler opens it; a
        /// launch failure is logged with a localized message instead of being thrown to the UI.
        /// </summary>
        private void NavigateToUrl(string urlTarget)
        {
            Logger.TraceInfo("NavigateToUrl: Target is : '{0}'", urlTarget);

            try
            {
                var siteShortcutInfo = new ProcessStartInfo(urlTarget);
                Process.Start(siteShortcutInfo);
            }
            catch (Exception e)
            {
                Logger.LogException(e, 
                    string.Format(Resources.WebReceiver_AppShortcutsDialog_UrlLaunchError, urlTarget));
            }
        }

        #endregion Private Methods

        #region Overrides

        protected override void OnSetWebReceiver()
        {
            // Set before the list is reloaded, so the navigate command is ready even if loading
            // the URLs fails.
            this.AppShortcutsViewUrl = this.WebReceiverSiteSummary.AppShortcutViewUrl;
            // Clearing first stops the URLs from an earlier site summary from being mixed with the
            // new ones; each Clear and add also re-runs OnCollectionChanged.
            this.Items.Clear();
            CollectionUtils.AddRange(Items, this.WebReceiverSiteSummary.AppShortcutTrustedUrls);
        }

        public override string DisplayName
        {
            get { return Resources.WebReceiver_AppShortcuts_Page_Name; }
        }

        public override string TitleText
        {
            get { return Resources.WebReceiver_AppShortcuts_Page_WindowTitle; }
        }

        public override string DescriptionText
        {
            get { return Resources.WebReceiver_AppShortcuts_Page_Description; }
        }

        public override void UpdateIsValidFlags()
        {
            this.IsValid = true;
        }

        public override void SaveChanges()
        {
            this.SaveChanges(this.WebReceiverSiteSummary);
        }

        public override void SaveChanges(Utils.SiteSummaryBase siteSummary)
        {
            // The cached list in the site summary is cleared first, then filled again only on the
            // non-empty path, so after a save it matches what was written.
            this.WebReceiverSiteSummary.AppShortcutTrustedUrls.Clear();
            if (this.Items != null && this.Items.Count > 0)
            {
                // The list is copied with ToList before it is passed on, so later edits to the
                // observable collection do not affect what was saved.
                WebReceiversBL.SetAppShortcutsTrustedUrls(siteSummary.IISSiteDetails,
                    this.Items.ToList(), false);
                this.WebReceiverSiteSummary.AppShortcutTrustedUrls.AddRange(
                    this.Items.ToList());
            }
            else
            {
                // With no URLs left, the whole trusted list is removed through the BL call rather
                // than written as an empty list.
                WebReceiversBL.RemoveAppShortcutsTrustedUrls(siteSummary.IISSiteDetails,
                    null);
            }
        }
        #endregion
    }
}
