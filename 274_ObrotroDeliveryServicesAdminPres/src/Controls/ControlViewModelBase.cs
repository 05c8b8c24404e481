/*
 * Base class for control view models that raises PropertyChanged for its validity state. IsValid
 * starts true and InvalidReason starts null. Only subclasses can set either one, and each raises
 * its notification only when the value actually changes.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public abstract class ControlViewModelBase : INotifyPropertyChanged
    {
        private string invalidReason;
        private bool isValid = true;

        protected ControlViewModelBase()
        {
        }

        protected void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot turn into a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Public Properties

        public bool IsValid
        {
            get
            {
                return isValid;
            }
            protected set
            {
                if (isValid != value)
                {
                    isValid = value;
                    OnPropertyChanged("IsValid");
                }
            }
        }

        public Dispatcher Dispatcher { get; set; }

        public string InvalidReason
        {
            get { return invalidReason; }
            protected set
            {
                // String inequality compares contents, so assigning an equal string raises
                // nothing.
                if (invalidReason != value)
                {
                    invalidReason = value;
                    OnPropertyChanged("InvalidReason");
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
