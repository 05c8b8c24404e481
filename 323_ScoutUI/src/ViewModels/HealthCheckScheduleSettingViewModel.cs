/*
 * Holds the health check schedule options for binding: the constructor loads saved settings
 * through HealthCheckScheduleUtil and copies them into properties that each raise a change
 * notification. Nothing here writes settings back.
 */
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using System.Security.Principal;

namespace ScoutUI.ViewModels
{
    internal class HealthCheckScheduleSettingViewModel : BaseViewModel
    {
        public HealthCheckScheduleSettingViewModel()
        {
            LoadSchedulerSettings();
        }

        /// <summary>
        /// Copies each stored value onto its property during construction, so the field
        /// initialisers below are replaced at once. RepeatAfter outside 1 to 24 becomes 2; e.g. a
        /// stored 0 or 25 becomes 2, while 24 is kept.
        /// </summary>
        private void LoadSchedulerSettings() 
            
        {
            var settings = HealthCheckScheduleUtil.GetSettingsFromFile(null);

            this.SelectedTabIndex = settings.FrequencyIndex;
            this.SelectedDayIndex = settings.DayIndex;
            this.SelectedHourIndex = settings.HourIndex;
            this.IsRepeatAfterChecked = settings.RepeatAfterChecked;
            this.IsOutputEventLogChecked = settings.IsOutputEventLogChecked;
            this.IsTriggerEnabled = settings.IsTriggerEnabled;
            this.RepeatAfter = settings.RepeatAfter;

            if (this.RepeatAfter < 1 || this.RepeatAfter > 24) // set default value when the stored value is out of range.
            {
                this.RepeatAfter = 2;
            }
        }
        /// <summary>
        /// Index values are copied from the settings as they are, with no range check here.
        /// </summary>
        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get
            {
                return _selectedTabIndex;
            }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        private int _selectedDayIndex;
        public int SelectedDayIndex
        {
            get
            {
                return _selectedDayIndex;
            }
            set
            {
                _selectedDayIndex = value;
                OnPropertyChanged("SelectedDayIndex");
            }
        }

        /// <summary>
        /// The initial 3 is overwritten by the loaded HourIndex in the constructor.
        /// </summary>
        private int _selectedHourIndex = 3;
        public int SelectedHourIndex 
        { 
            get 
            {
                return _selectedHourIndex;
            } 
            set 
            {
                _selectedHourIndex = value;
                OnPropertyChanged("SelectedHourIndex");
            } 
        }

        private bool _isRepeatAfterChecked;
        public bool IsRepeatAfterChecked
        {
            get
            {
                return _isRepeatAfterChecked;
            }
            set
            {
                _isRepeatAfterChecked = value;
                OnPropertyChanged("IsRepeatAfterChecked");
            }
        }

        /// <summary>
        /// The initial 2 matches the value used when a loaded RepeatAfter is out of range.
        /// </summary>
        private int _repeatAfter = 2;
        public int RepeatAfter 
        { 
            get 
            {
                return _repeatAfter;
            } 
            set 
            {
                _repeatAfter = value;
                OnPropertyChanged("RepeatAfter");
            } 
        }

        private string _userName = WindowsIdentity.GetCurrent().Name;
        public string UserName 
        { 
            get 
            {
                return _userName;
            } 
            set 
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        private bool _isOutputEventLogChecked;
        public bool IsOutputEventLogChecked
        {
            get
            {
                return _isOutputEventLogChecked;
            }
            set
            {
                _isOutputEventLogChecked = value;
                OnPropertyChanged("IsOutputEventLogChecked");
            }
        }

        private bool _isTriggerEnabled;
        public bool IsTriggerEnabled
        {
            get
            {
                return _isTriggerEnabled;
            }
            set
            {
                _isTriggerEnabled = value;
                OnPropertyChanged("IsTriggerEnabled");
            }
        }
    }
}
