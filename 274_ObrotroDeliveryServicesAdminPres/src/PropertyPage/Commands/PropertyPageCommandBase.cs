/*
 * Base for commands shown on a property dialog, exposing Visibility and Text for binding alongside
 * the ICommand members. The constructor subscribes to the parent dialog view model's
 * PropertyChanged and turns every property change there into CanExecuteChanged, so bound controls
 * ask CanExecute again whenever the dialog's state changes. Execute only raises OnExecuted, so
 * derived commands that override it must call the base method to keep that event firing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands
{
    /// <summary>
    /// This is an implementation of the ICommand interface.
    /// In our case this interface is currently used only for visualization.
    /// </summary>
    public abstract class PropertyPageCommandBase : ICommand, INotifyPropertyChanged
    {
        #region Fields
        private Visibility visibility;
        private string text;
        #endregion

        #region Constructors
        protected PropertyPageCommandBase(PropertyDialogViewModel parent)
        {
            // parent must be non-null because it is dereferenced on the next line. The
            // subscription lets the parent's event hold a reference to this command for as long as
            // the parent lives.
            this.PropertyDialogViewModel = parent;
            this.PropertyDialogViewModel.PropertyChanged += new PropertyChangedEventHandler(PropertyPageViewModel_PropertyChanged);
        }
        #endregion

        #region Events
        public event EventHandler CanExecuteChanged;

        public event EventHandler OnExecuted;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private methods
        protected void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        protected void RaiseOnExecuted()
        {
            if (OnExecuted != null)
                OnExecuted(this, EventArgs.Empty);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties
        protected PropertyDialogViewModel PropertyDialogViewModel
        {
            get;
            private set;
        }

        public Visibility Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                // Raises the notification only on an actual change, so setting the same value
                // causes no rebinding.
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
            // Only derived commands can change the label.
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

        #region ICommand Members

        public virtual void Execute(object parameter)
        {
            RaiseOnExecuted();
        }

        public virtual bool CanExecute(object parameter)
        {
            // The default allows execution; derived commands override this to depend on dialog
            // state, which bound controls query again through CanExecuteChanged.
            return true;
        }

        #endregion


        void PropertyPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property name triggers the re-query, since the event arguments are not
            // inspected.
            this.RaiseCanExecuteChanged();
        }
    }
}
