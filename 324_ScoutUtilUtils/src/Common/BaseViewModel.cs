using System.ComponentModel;
using System.Windows;

namespace ScoutUtil.Utils.Common
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Public methods

        // Communicate back to the UI that a particular property has changed.
        // Called when any properity value needs to be udpated on UI
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Pass the exact property name bound in the UI; null or empty tells bindings that all
        /// properties changed.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
