/*
 * Base for actions that extensions contribute to the console. Each action is an ICommand to bind
 * to, has an id and display name fixed at construction, and carries settable placement values plus
 * a free Tag. Subclasses supply Execute and may override CanExecute. Only Description raises
 * PropertyChanged; the other setters raise nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions
{
    public abstract class AdminConsoleExtensionActionBase : ICommand, IOrderedListItem, INotifyPropertyChanged
    {
        private string description;

        /// <summary>
        /// Neither argument is checked. A null DisplayName makes ToString return an empty string.
        /// </summary>
        protected AdminConsoleExtensionActionBase(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id
        {
            get;
            private set;
        }

        public string DisplayName
        {
            get;
            private set;
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // Skips notification when the value is unchanged, so assigning the same text twice
                // raises only one event.
                if (description == value)
                {
                    return;
                }

                description = value;
                InvokePropertyChanged("Description");
            }
        }

        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Stored exactly as given, together with InsertBefore. Nothing in this class reads either
        /// value.
        /// </summary>
        public string InsertRelativeToId
        {
            get;
            set;
        }

        public bool InsertBefore
        {
            get;
            set;
        }

        #region ICommand

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// By default execution is allowed for any parameter. Override this to guard Execute.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        #endregion

        #endregion

        #region INotifyPropertyChanged

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void InvokePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a subscriber that removes itself between the
            // null check and the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public override string ToString()
        {
            return DisplayName ?? "";
        }
    }
}
