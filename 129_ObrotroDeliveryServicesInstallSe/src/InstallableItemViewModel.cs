using Obrotro.Cxmi.Common;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Core view model for package installation.
    /// </summary>
    public class InstallableItemViewModel : DataModel
    {
        private bool _isInstalled;
        private bool _failed;
        private bool _isExpanded;
        private bool _isCurrent;
        private bool _started;
        private bool _finished;
        private bool _isRequired;
        private bool _isModifiable = true;

        private ImageId _statusIcon;
        private string _statusText = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">The wrapped install model item.</param>
        public InstallableItemViewModel(IPackage item)
        {
            // Item is assigned before anything else because every getter and the checks below read
            // through it.
            Item = item;
            Item.PropertyChanged += Item_PropertyChanged;
            // Runs before the Notes handler is attached, so selecting here never touches
            // NotesVisible; Set reports a change from the default false only when the package is
            // already enabled.
            IsSelected = Item.IsEnabled;

            // Attached before Notes is assigned below, so the initial notes also drive
            // NotesVisible.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Notes")
                {
                    NotesVisible = !string.IsNullOrEmpty(Notes);
                }
            };

            // CheckInstallState runs after this, so for NewerVersionInstalled the appended note
            // builds on these notes rather than being overwritten by them.
            Notes = item.Notes;

            CheckInstallState();
            CheckAvailability();
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName
        {
            get { return Item.DisplayName; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get { return Item.HelpText; }
        }

        /// <summary>
        /// True if the item is selected for installation, otherwise false.
        /// </summary>
        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                if (Set(value))
                {
                    // A package with a newer version already installed keeps its selection in the
                    // view only; Enable and Disable are not called for it.
                    var alreadyInstalled = Item.InstallState == PackageState.NewerVersionInstalled;
                    // Skipping the call when Item.IsEnabled already matches stops the loop where
                    // Item raises IsEnabled, the handler sets IsSelected, and this setter calls
                    // Enable again.
                    if (Item.IsEnabled != value && !alreadyInstalled)
                    {
                        var enableFailed = !(value ? Item.Enable() : Item.Disable());
                        if (enableFailed)
                        {
                            // Reverts the view to the previous selection when the package refuses
                            // the change, so view and package stay in agreement; the revert raises
                            // IsSelected again.
                            Set(!value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether IsSelected can be set by user input.
        /// </summary>
        public bool IsModifiable
        {
            get { return _isModifiable; }
            set
            {
                if (_isModifiable != value)
                {
                    _isModifiable = value;
                    SendPropertyChanged("IsModifiable");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the item is a prerequisite.
        /// </summary>
        public bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                if (_isRequired != value)
                {
                    _isRequired = value;
                    SendPropertyChanged("IsRequired");
                }
            }
        }

        /// <summary>
        /// True if the package is installed, otherwise false.
        /// </summary>
        public bool IsInstalled
        {
            get { return _isInstalled; }
            private set
            {
                if (_isInstalled != value)
                {
                    _isInstalled = value;
                    SendPropertyChanged("IsInstalled");
                }
            }
        }

        /// <summary>
        /// True if the item failed to install, otherwise false.
        /// </summary>
        public bool Failed
        {
            get { return _failed; }
            set
            {
                // Failed, IsExpanded and IsCurrent raise no change notification, so bindings see
                // them only when read again.
                if (_failed != value)
                {
                    _failed = value;
                }
            }
        }

        /// <summary>
        /// True if the item is expanded, otherwise false.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                }
            }
        }

        /// <summary>
        /// True if the item is currently installing, otherwise false.
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                if (_isCurrent != value)
                {
                    _isCurrent = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the wrapped package item.
        /// </summary>
        public IPackage Item { get; set; }

        /// <summary>
        /// Gets or sets the image indicating the current state.
        /// </summary>
        public ImageId StatusIcon
        {
            get { return _statusIcon; }
            set
            {
                _statusIcon = value;
                SendPropertyChanged("StatusIcon");
            }
        }

        /// <summary>
        /// Gets or sets the text indicating the current state.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                SendPropertyChanged("StatusText");
            }
        }

        /// <summary>
        /// True if installation has started, otherwise false.
        /// </summary>
        public bool Started
        {
            get { return _started; }
            set
            {
                _started = value;
                SendPropertyChanged("Started");
            }
        }

        /// <summary>
        /// True if installation has finished, otherwise false.
        /// </summary>
        public bool Finished
        {
            get { return _finished; }
            set
            {
                _finished = value;
                SendPropertyChanged("Finished");
            }
        }

        /// <summary>
        /// True if the NotesVisible button on the role is visible.
        /// </summary>
        public bool NotesVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the notes for the prerequisite.
        /// </summary>
        public string Notes
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the command that launches installation help.
        /// </summary>
        public ICommand HelpCommand { get; set; }

        /// <summary>
        /// Performs an action when Selected is true
        /// </summary>
        public void WhenSelected(Action<InstallableItemViewModel> action)
        {
            // The action runs at once for the current state and then again on every later change
            // to the selected state, so it must tolerate repeated calls. Each call adds a handler
            // that is never removed.
            if (IsSelected)
            {
                action(this);
            }

            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsSelected" && IsSelected)
                {
                    action(this);
                }
            };
        }

        /// <summary>
        /// Performs an action when Selected is false.
        /// </summary>
        public void WhenDeselected(Action<InstallableItemViewModel> action)
        {
            if (!IsSelected)
            {
                action(this);
            }

            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsSelected" && !IsSelected)
                {
                    action(this);
                }
            };
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var asIPackage = sender as IPackage;
            switch (e.PropertyName)
            {
                case "IsEnabled":
                    // IsSelected is set on the raising thread; only the availability and
                    // install-state checks are marshalled to the dispatcher.
                    IsSelected = asIPackage.IsEnabled;
                    Dispatch(CheckAvailability);
                    break;
                case "IsExcluded":
                    Dispatch(CheckAvailability);
                    break;
                case "InstallState":
                    // Queued before CheckAvailability, so availability is computed after any
                    // selection change that the install-state update makes.
                    Dispatch(CheckInstallState);
                    Dispatch(CheckAvailability);
                    break;
            }
        }

        // Set the status icon/text and failed based on install result
        private void CheckInstallState()
        {
            switch (Item.InstallState)
            {
                case PackageState.Unknown:
                    StatusIcon = ImageId.InstallableItemMissing;
                    StatusText = CxmiResourceManager.GetString("PackageWillBeInstalled", DisplayName);
                    break;

                case PackageState.Installing:
                    // Activate comes before Started so OnActivated overrides see the state before
                    // Started is set.
                    Activate();
                    Started = true;
                    StatusIcon = ImageId.InstallableItemInstalling;
                    StatusText = CxmiResourceManager.GetString("PackageInstalling", DisplayName);
                    break;

                case PackageState.Installed:
                    Deactivate();
                    IsInstalled = true;
                    // An installed package is always shown as selected, whatever the user chose
                    // before.
                    IsSelected = true;
                    Finished = true;
                    StatusIcon = ImageId.InstallableItemInstallSuccess;
                    StatusText = CxmiResourceManager.GetString("PackageInstalledSuccessfully", DisplayName);
                    break;

                case PackageState.NotInstalled:
                    // Activate then Deactivate at once, so a package that was skipped without ever
                    // reaching Installing still passes through the active state.
                    Activate();
                    Deactivate();
                    Started = true;
                    IsInstalled = false;
                    Finished = true;
                    StatusIcon = ImageId.InstallableItemSkipped;
                    StatusText = CxmiResourceManager.GetString("PackageWasSkipped", DisplayName);
                    break;

                case PackageState.NotInstalledRebootRequired:
                case PackageState.NotInstalledPendingReboot:
                    Activate();
                    Deactivate();
                    Started = true;
                    IsInstalled = false;
                    Finished = true;
                    StatusIcon = ImageId.InstallableItemSkipped;
                    StatusText = CxmiResourceManager.GetString("Progress.SkippedPendingReboot", DisplayName);
                    break;

                case PackageState.InstallFailed:
                    Deactivate();
                    Failed = true;
                    Finished = true;
                    StatusIcon = ImageId.InstallableItemInstallFailed;
                    StatusText = CxmiResourceManager.GetString("PackageFailed", DisplayName);
                    break;

                case PackageState.NewerVersionInstalled:
                    var notes = CxmiResourceManager.GetString("NewerVersionAvailable");
                    IsSelected = true;
                    // Joins on a new line, e.g. item notes "A" give "A", a line break, then the
                    // newer-version text; with no item notes only the newer-version text is shown.
                    Notes = string.IsNullOrEmpty(Item.Notes) ? notes : Item.Notes + Environment.NewLine + notes;
                    break;
            }
        }

        // Check if the item is newly available or unavailable and update modifiable.
        private void CheckAvailability()
        {
            // Installed, newer-version, excluded and required items are locked; IsRequired is read
            // only here, so changing it later has no effect until the next package change triggers
            // a recheck.
            IsModifiable =
                Item.InstallState != PackageState.Installed &&
                Item.InstallState != PackageState.NewerVersionInstalled &&
                !Item.IsExcluded &&
                !IsRequired;
        }

        // Dispatch the action
        private void Dispatch(Action action)
        {
            // Runs inline on the owning thread and otherwise marshals through SafeInvoke, so calls
            // from the UI thread finish before Dispatch returns.
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != Dispatcher)
            {
                Dispatcher.SafeInvoke(action);
                return;
            }
            action();
        }
    }
}
