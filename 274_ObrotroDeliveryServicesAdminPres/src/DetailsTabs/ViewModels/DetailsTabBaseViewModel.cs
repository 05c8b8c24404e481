/*
 * Base view model for one details tab bound to a selected node. The owner calls OnShownInternal
 * and OnHiddenInternal as the tab appears and disappears, and the first show also runs OnLoaded.
 * Both the default OnShown and RefreshCommand go through PerformRefresh, which raises the refresh
 * events that derived classes subscribe to. The command's CanExecute flag acts as a busy flag, so
 * a second refresh cannot start while one is running.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Obrotro.Console.CommonControls;
    using Obrotro.Console.CommonControls.Commands;
    using Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.Controls;

    public abstract class DetailsTabBaseViewModel<TNode> : ViewModelBase where TNode : class
    {
        private readonly string _tabid;
        /// <summary>
        /// Set on the first OnShownInternal call and never cleared, so OnLoaded runs once per
        /// instance.
        /// </summary>
        private bool _loaded;
        private readonly SimpleCommand _refreshCommand;

        /// <summary>
        /// Derived classes subscribe to these events, and with neither subscribed a refresh does
        /// nothing. Background handlers are raised through OnRefreshPageBackground and foreground
        /// handlers through OnRefreshPageForeground.
        /// </summary>
        protected event EventHandler RefreshingPageInBackground;
        protected event EventHandler RefreshingPageInForeground;

        protected DetailsTabBaseViewModel([Localizable(true)] string header, TNode selectedNodeItem)
        {
            if (selectedNodeItem == null)
            {
                throw new ArgumentNullException("selectedNodeItems");
            }

            this.Header = header;
            this.SelectedNodeItem = selectedNodeItem;
            // Holds the runtime type's full name, so a derived tab class gets its own name here
            // rather than this base class's.
            this._tabid = this.GetType().ToString();
            this._refreshCommand = new SimpleCommand(this.PerformRefresh);
        }

        /// <summary>
        /// This is displayed as the Tab header
        /// </summary>
        public string Header { get; protected set; }

        public TNode SelectedNodeItem { get; private set; }

        /// <summary>
        /// Gets an inidication whether some results/information on this page is currently being updated
        /// </summary>
        public bool IsRefreshing { get; protected set; }

        /// <summary>
        /// Visible while IsRefreshing is true, and Collapsed otherwise.
        /// </summary>
        public Visibility RefreshAnimationVisibility
        {
            get
            {
                return this.IsRefreshing
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return this._refreshCommand;
            }
        }

        public DetailsTabControlViewModelBase<TNode> ParentTab { get; private set; }

        public abstract DetailPanelControl DetailPanelControl { get; }

        /// <summary>
        /// Called when the Tab is shown; loads it the first time
        /// </summary>
        internal void OnShownInternal()
        {
            // On the first call, OnLoaded runs before OnShown, so first-load setup is in place
            // before the refresh that OnShown starts.
            if (!this._loaded)
            {
                this._loaded = true;
                this.OnLoaded();
            }

            this.OnShown();
        }

        internal void OnHiddenInternal()
        {
            this.OnHidden();
        }

        internal void SetParentTab(DetailsTabControlViewModelBase<TNode> parent)
        {
            this.ParentTab = parent;
        }

        protected void ShowInPageError([Localizable(true)] object error)
        {
        }

        protected void ShowInPageError([Localizable(true)] object errorContent, Exception ex)
        {
        }

        protected void ShowInPageError(Exception ex)
        {
        }
        
        protected void ClearInPageError()
        {
        }

        /// <summary>
        /// Called on First load
        /// </summary>
        protected virtual void OnLoaded()
        {
        }

        /// <summary>
        /// Called every time the page is Showns
        /// </summary>
        protected virtual void OnShown()
        {
            this.PerformRefresh();
        }

        private void PerformRefresh()
        {
            // Returns early when a refresh is already running (the command is disabled) or when no
            // handler is subscribed to either refresh event.
            if (!this._refreshCommand.CanExecute || (this.RefreshingPageInBackground == null && this.RefreshingPageInForeground == null))
            {
                return;
            }

            // Disabled before any work starts, so a repeated command, or another show while this
            // refresh runs, hits the early return above.
            this._refreshCommand.CanExecute = false;

            if (this.RefreshingPageInBackground != null)
            {
                this.IsRefreshing = true;

                // When background handlers exist they take precedence. The background step,
                // OnRefreshPageForeground, the error handler and a completion action are all
                // handed to RunBackgroundTask, and this method returns without calling the
                // foreground step itself.
                this.RunBackgroundTask(
                this.OnRefreshPageBackground,
                this.OnRefreshPageForeground,
                this.ShowInPageError,
                () =>
                {
                    // On this path, the completion action is the only place that re-enables the
                    // command, and it clears IsRefreshing at the same time.
                    this.IsRefreshing = false;
                    this._refreshCommand.CanExecute = true;
                });

                return;
            }
            
            // With only foreground handlers, the refresh runs synchronously. Any exception goes to
            // ShowInPageError, and the finally block re-enables the command either way.
            try
            {
                this.OnRefreshPageForeground();
            }
            catch (Exception ex)
            {
                this.ShowInPageError(ex);
            }
            finally
            {
                this._refreshCommand.CanExecute = true;
            }
        }

        /// <summary>
        /// Called when Tabs are hidden
        /// </summary>
        protected virtual void OnHidden()
        {
        }

        protected void OnRefreshPageBackground()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            if (dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("Operation should not be called on dispatcher thread");
            }

            if (this.RefreshingPageInBackground != null)
            {
                this.RefreshingPageInBackground(this, EventArgs.Empty);
            }

        }

        protected void OnRefreshPageForeground()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            dispatcher.VerifyAccess();
            if (this.RefreshingPageInForeground != null)
            {
                this.RefreshingPageInForeground(this, EventArgs.Empty);
            }
        }
    }
}
