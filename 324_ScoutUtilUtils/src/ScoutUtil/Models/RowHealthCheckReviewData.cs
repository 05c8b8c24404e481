/*
 * Holds one row of a health-check review. The selection, status, fix text, failure and checking
 * flags, type, selected checks, removal permission and foreground brush raise PropertyChanged on
 * each set for a bound view. DetectDeploymentType turns the ListOfDDCs text into broker objects.
 * It splits the text and looks up each piece through HealthCheckContext.GetBroker, then appends
 * the brokers found to brokerList. ListOfDDCs must be set before that call, or brokerList stays
 * empty.
 */
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using ScoutUtil.Utils.Schedule;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace ScoutUtil.Models
{
    public class RowHealthCheckReviewData : INotifyPropertyChanged
    {
        private Brush _foregroundColor = WindowTextColor.DefaultTextColor;

        private bool _select;

        private string _fix;

        public string name { get; set; }

        private string _statusText;

        private string _selectedChecks;

        private bool _isFail;

        private bool _isChecking;

        private string _type;
        /// <summary>
        /// Kept as one string and passed through unchanged. Setting it raises PropertyChanged under
        /// the name SelectedChecks.
        /// </summary>
        public string SelectedChecks
        {
            get
            {
                return _selectedChecks;
            }
            set
            {
                _selectedChecks = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SelectedChecks"));
            }
        }

        /// <summary>
        /// Plain fields with no change event, filled and read by other code.
        /// </summary>
        public bool isLocalMachine = false;
        public string localAppDataPath;
        public string telemetryInstallLocation;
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
        /// <summary>
        /// These auto-properties send no notification, so a view bound to them will not refresh
        /// when they change.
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
        /// Readonly fixes only the list reference. Its contents grow with every
        /// DetectDeploymentType call, and nothing here clears them.
        /// </summary>
        internal readonly List<BrokerServiceHost> brokerList = new List<BrokerServiceHost>();
        /// <summary>
        /// Null by default, and then DetectDeploymentType adds nothing.
        /// </summary>
        public string ListOfDDCs { get; set; } = null;

        /// <summary>
        /// Both ';' and ' ' act as separators, and empty pieces are kept. For example, "a; b"
        /// splits into "a", "" and "b", and each of the three pieces, the empty one included, is
        /// passed to GetBroker. Calling this method twice appends the same brokers a second time.
        /// </summary>
        public void DetectDeploymentType()
        {
            if (!string.IsNullOrEmpty(this.ListOfDDCs))
            {
                var list = this.ListOfDDCs.Split("; ".ToCharArray());
                foreach (var ddc in list)
                {
                    // Lookups that return null are skipped, so a name that yields no broker adds
                    // nothing to brokerList.
                    var ddcObj = HealthCheckContext.GetBroker(ddc);
                    if (ddcObj != null)
                    {
                        this.brokerList.Add(ddcObj);
                    }
                }
            }
        }
        /// <summary>
        /// Null until other code assigns an upload schedule to this row.
        /// </summary>
        public UploadSchedule schedule;
    }
}
