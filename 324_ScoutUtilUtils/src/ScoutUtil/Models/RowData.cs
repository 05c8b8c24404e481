/*
 * Holds the state of one row while data is collected. The status text, status image, action,
 * IsCollecting and foreground brush raise PropertyChanged on every set, so a bound view refreshes.
 * The name, type, paths, selected checks, start time, cancellation source, collection status and
 * schedule are plain members that raise nothing. Each row can carry its own
 * CancellationTokenSource and status object, which are assigned from outside.
 */
using System.ComponentModel;
using System.Threading;
using ScoutUtil.Utils.Common;
using System.Windows.Media;
using ScoutUtil.Utils.Schedule;

namespace ScoutUtil.Models
{
    public class RowData : INotifyPropertyChanged
    {
        private Brush _foregroundColor = WindowTextColor.DefaultTextColor;

        private string _statusText;

        public bool isLocalMachine = false;
        public string telemetryInstallLocation;
        public string localAppDataPath;
        public string selectedChecks;
        /// <summary>
        /// Null until other code records a start time. Because it is a string, its format is
        /// whatever the writer chooses.
        /// </summary>
        public string startRunningTime = null;

        private string _action;

        public string name { get; set; }

        /// <summary>
        /// Unlike the type property of the other row classes, this one raises no change event when
        /// set.
        /// </summary>
        public string type { get; set; }

        public Brush ForegroundColor
        {
            get
            {

                return _foregroundColor;
            }
            set
            {
                _foregroundColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ForegroundColor"));
            }
        }

        public string action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
                OnPropertyChanged(new PropertyChangedEventArgs("action"));
            }
        }

        public string statusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
                OnPropertyChanged(new PropertyChangedEventArgs("statusText"));
            }
        }

        private string _statusImageSource;

        public string StatusImageSource
        {
            get
            {
                return _statusImageSource;
            }
            set
            {
                _statusImageSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StatusImageSource"));
            }
        }

        private bool _isCollecting;

        public bool IsCollecting
        {
            get
            {

                return _isCollecting;

            }
            set
            {
                _isCollecting = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsCollecting"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given args, and does nothing when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Null until assigned. Nothing in this class creates, cancels or disposes this source.
        /// </summary>
        public CancellationTokenSource cancelToken;

        public CollectionStatus status;

        public UploadSchedule schedule;
    }
}
