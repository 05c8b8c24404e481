/*
 * Shared base for the wizard's navigation buttons. It exposes Text and Visibility for binding and
 * tracks the current step's view model. It raises OnExecuted for the owner to act on. Assigning
 * CurrentViewModel moves the property-change subscription to the new step and calls the subclass's
 * UpdateProperties to set Text and Visibility. It also raises CanExecuteChanged. After that, any
 * property change on the step only raises CanExecuteChanged again, so enablement is rechecked but
 * Text and Visibility are not.
 */
using System;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    using System.ComponentModel;
    using System.Windows;
    using Model.Wizard;
    using ViewModels;

    public abstract class WizardNavigationCommandBase : ICommand, INotifyPropertyChanged
    {
        #region Constructors and Destructor

        protected WizardNavigationCommandBase(WizardDialogViewModel parent)
        {
            WizardDialogViewModel = parent;
        }

        #endregion

        #region Public Properties

        public IWizardViewModel CurrentViewModel
        {
            get
            {
                return currentViewModel;
            }

            set
            {
                // The old step is unsubscribed first so that its later changes no longer raise
                // CanExecuteChanged on this command.
                if (currentViewModel != null)
                {
                    currentViewModel.PropertyChanged -= CurrentViewModelPropertyChanged;
                }
                currentViewModel = value;
                // The field is assigned before UpdateProperties, because subclasses read
                // CurrentViewModel inside it.
                UpdateProperties();
                RaiseCanExecuteChanged();

                if (currentViewModel != null)
                {
                    currentViewModel.PropertyChanged += CurrentViewModelPropertyChanged;
                }
            }
        }

        public Visibility Visibility
        {
            get
            {
                return visibility;
            }

            set
            {
                // The event is raised only on a real change, so assigning the same value is
                // silent.
                if (visibility != value)
                {
                    visibility = value;
                    RaisePropertyChanged("Visibility");
                }
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            protected set
            {
                if (text != value)
                {
                    text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Base execution only signals OnExecuted; subclasses that validate call this only after
        /// their checks pass.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            RaiseOnExecuted();
        }

        /// <summary>
        /// Defaults to enabled; each shown subclass overrides this with a rule based on
        /// CurrentViewModel.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion

        #region Private Member Fields

        private IWizardViewModel currentViewModel;

        /// <summary>
        /// Starts at the enum's default value, Visible, until a subclass sets it.
        /// </summary>
        private Visibility visibility;

        private string text;

        #endregion

        #region Public Events

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Raised when a command executes successfully; the actual navigation is left to whoever
        /// handles this event.
        /// </summary>
        public event EventHandler OnExecuted;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        protected void RaiseCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseOnExecuted()
        {
            var handler = this.OnExecuted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        protected abstract void UpdateProperties();

        /// <summary>
        /// Any property change on the step, whatever its name, makes bound controls query
        /// CanExecute again.
        /// </summary>
        private void CurrentViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        #region Protected Properties and Fields

        protected WizardDialogViewModel WizardDialogViewModel { get; set; }

        #endregion
    }
}
