using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls
{
    /// <summary>A dialog that shows the progress of a configuration propagation.</summary>
    public interface IPropagationProgressDetails
    {
        PropagationProgressViewModel PropagationProgressDetails { get; }
    }

    /// <summary>
    /// Progress of pushing the configuration to the server group: one row (server, status) for each
    /// other member, the overall percent, and whether the run has ended and failed.
    /// </summary>
    public class PropagationProgressViewModel : INotifyPropertyChanged
    {
        private int progressPercent;
        private bool isCompleted;
        private bool isErrored;

        public PropagationProgressViewModel()
        {
            Items = new ObservableCollection<KeyValueListItem>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<KeyValueListItem> Items { get; private set; }

        public string KeyTitle { get; set; }

        public string ValueTitle { get; set; }

        public bool ShowColumnTitles { get; set; }

        public int ProgressPercent
        {
            get { return progressPercent; }
            set { progressPercent = value; OnPropertyChanged("ProgressPercent"); }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
            set { isCompleted = value; OnPropertyChanged("IsCompleted"); }
        }

        public bool IsErrored
        {
            get { return isErrored; }
            set { isErrored = value; OnPropertyChanged("IsErrored"); }
        }

        public void AddItem(string key, string value)
        {
            Items.Add(new KeyValueListItem(key, value));
        }

        /// <summary>Replaces the status of the row with this key; an unknown key changes nothing.</summary>
        public void UpdateItem(string key, string value)
        {
            var item = Items.FirstOrDefault(i => i.Key == key);
            if (item != null)
            {
                Items[Items.IndexOf(item)] = new KeyValueListItem(key, value);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
