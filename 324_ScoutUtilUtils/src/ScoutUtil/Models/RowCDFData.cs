/*
 * Holds the display and working state of one row. The status text, status image path, fix text,
 * selection, type, checking and failure flags, removal permission and foreground brush each raise
 * PropertyChanged when set. This lets a view bound through INotifyPropertyChanged redraw that
 * cell. The local-machine flag, the paths, the version warning and the upload schedule are plain
 * members that announce nothing. Every setter raises the event on each assignment, even when the
 * new value equals the old one.
 */
using ScoutUtil.Utils;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.Schedule;
using System.ComponentModel;
using System.Windows.Media;

namespace ScoutUtil.Models
{
    public class RowCDFData : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with the shared default text brush, so the row keeps default coloring until
        /// ForegroundColor is assigned.
        /// </summary>
        private Brush _foregroundColor = WindowTextColor.DefaultTextColor;

        /// <summary>
        /// Plain field with no change event, so a view bound to it is not refreshed when it
        /// changes.
        /// </summary>
        public bool telemetryVersionWarn = false;

        private bool _select;

        private string _fix;

        public string name { get; set; }

        private string _statusText;

        private bool _isFail;

        private string _statusImageSource;

        public Brush ForegroundColor {
            get
            {

                return _foregroundColor;
            }
            set
            {
                _foregroundColor = value;
                // The string must match the property name exactly, because a bound view ignores
                // events whose name matches no property it watches.
                OnPropertyChanged(new PropertyChangedEventArgs("ForegroundColor"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given args. When no handler is attached the event is null
        /// and the call does nothing.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        public bool select
        {
            get
            {
                return _select;
            }
            set
            {
                _select = value;
                OnPropertyChanged(new PropertyChangedEventArgs("select"));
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

        private bool _isChecking;

        private string _type;

        /// <summary>
        /// Like the two paths below, this is a plain field read by other code, and assigning it
        /// raises no event.
        /// </summary>
        public bool isLocalMachine = false;
        public string localAppDataPath;
        public string telemetryInstallLocation;
        public string type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged(new PropertyChangedEventArgs("type"));
            }
        }

        public bool IsChecking
        {
            get
            {

                return _isChecking;

            }
            set
            {
                _isChecking = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsChecking"));
            }
        }

        public bool isFail
        {
            get
            {
                return _isFail;
            }
            set
            {
                _isFail = value;
                OnPropertyChanged(new PropertyChangedEventArgs("isFail"));
            }
        }

        public string fix
        {
            get
            {
                return _fix;
            }
            set
            {
                _fix = value;
                OnPropertyChanged(new PropertyChangedEventArgs("fix"));
            }
        }

        /// <summary>
        /// These auto-properties send no notification, unlike AllowedToRemove below, so a view
        /// showing them will not update when they change.
        /// </summary>
        public bool IsManuallyAdded { get; set; } = false;

        public bool IsDeleted { get; set; } = false;

        private bool _allowedToRemove = false;

        public bool AllowedToRemove
        {

            get
            {
                return _allowedToRemove;
            }
            set
            {
                _allowedToRemove = value;
                OnPropertyChanged(new PropertyChangedEventArgs("AllowedToRemove"));
            }

        }

        /// <summary>
        /// Null until other code assigns a schedule to this row.
        /// </summary>
        public UploadSchedule schedule;
    }
}
