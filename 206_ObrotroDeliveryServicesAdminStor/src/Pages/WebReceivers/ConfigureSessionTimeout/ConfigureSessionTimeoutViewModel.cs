/*
 * Backs the session settings wizard page: communication attempts, a communication timeout split
 * into minutes and seconds, a session timeout split into hours and minutes, and a sign-in timeout
 * in minutes. OnSetWebReceiver splits the stored totals with TimeComponents and writes the backing
 * fields directly, so no change notifications fire while loading. UpdateIsValidFlags checks each
 * value against a fixed range and stops at the first failure. DoSaveChanges recombines the parts
 * into totals for WebReceiversBL and the summary.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureSessionTimeout
{
    using System;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class ConfigureSessionTimeoutViewModel : WebReceiverPageViewModelBase
    {
        #region Session State Interval

        private int commAttempts;
        public int CommAttempts
        {
            get
            {
                return commAttempts;
            }
            set
            {
                if (commAttempts != value)
                {
                    commAttempts = value;
                    OnPropertyChanged("CommAttempts");
                }
            }
        }

        private int commTimeoutMinutes;
        public int CommTimeoutMinutes
        {
            get
            {
                return commTimeoutMinutes;
            }
            set
            {
                if (commTimeoutMinutes != value)
                {
                    commTimeoutMinutes = value;
                    OnPropertyChanged("CommTimeoutMinutes");
                }
            }
        }

        private int commTimeoutSeconds;
        public int CommTimeoutSeconds
        {
            get
            {
                return commTimeoutSeconds;
            }
            set
            {
                if (commTimeoutSeconds != value)
                {
                    commTimeoutSeconds = value;
                    OnPropertyChanged("CommTimeoutSeconds");
                }
            }
        }

        private int sessionIntervalHours;
        public int SessionIntervalHours
        {
            get
            {
                return sessionIntervalHours;
            }
            set
            {
                if (sessionIntervalHours != value)
                {
                    sessionIntervalHours = value;
                    OnPropertyChanged("SessionIntervalHours");
                }
            }
        }

        private int sessionIntervalMinutes;
        public int SessionIntervalMinutes
        {
            get
            {
                return sessionIntervalMinutes;
            }
            set
            {
                if (sessionIntervalMinutes != value)
                {
                    sessionIntervalMinutes = value;
                    OnPropertyChanged("SessionIntervalMinutes");
                }
            }
        }

        private int timeOutInterval;
        public int TimeOutInterval
        {
            get
            {
                return timeOutInterval;
            }
            set
            {
                if (timeOutInterval != value)
                {
                    timeOutInterval = value;
                    OnPropertyChanged("TimeOutInterval");
                }
            }
        }

        private int signInTimeoutInterval;
        public int SignInTimeoutInterval
        {
            get
            {
                return signInTimeoutInterval;
            }
            set
            {
                if (signInTimeoutInterval != value)
                {
                    signInTimeoutInterval = value;
                    OnPropertyChanged("SignInTimeoutInterval");
                }
            }
        }
       
        #endregion

        #region Abstract Implementations

        public override void UpdateIsValidFlags()
        {
            IsValid = true;
            InvalidReason = string.Empty;
            // Communication attempts must be between 1 and 99 inclusive.
            if(commAttempts < 1 || commAttempts > 99)
            {
                IsValid = false;
                InvalidReason = Resources.SetSessionTimeout_Dialog_ValidationError_CommunicationAttempts;
                return;
            }

            
            // The TimeSpan constructor carries overflow between units, so 0 minutes and 90 seconds
            // means 1:30. The allowed range is 1 second to 5 minutes inclusive, so 5 minutes 1
            // second fails.
            TimeSpan commSpan = new TimeSpan(0, CommTimeoutMinutes, CommTimeoutSeconds);
            long minTicks = TimeSpan.TicksPerSecond * 1;
            long maxTicks = TimeSpan.TicksPerMinute * 5;

            if (commSpan.Ticks > maxTicks || commSpan.Ticks < minTicks)
            {
                IsValid = false;
                InvalidReason = Resources.SetSessionTimeout_Dialog_ValidationError_CommunicationTimeout;
                return;
            }

            // The session timeout must be from 1 minute to 365 days. For example, 20 hours 0
            // minutes passes, and 0 hours 0 minutes fails.
            TimeSpan span = new TimeSpan(SessionIntervalHours, SessionIntervalMinutes, 0);
            minTicks = TimeSpan.TicksPerMinute * 1;
            maxTicks = TimeSpan.TicksPerDay * 365;

            if (span.Ticks > maxTicks || span.Ticks < minTicks)
            {
                IsValid = false;
                InvalidReason = Resources.SetSessionTimeout_Dialog_ValidationError_SessionTimeout;
                return;
            }

            // The sign-in timeout must be 1 to 60 minutes inclusive.
            TimeSpan signInSpan = new TimeSpan(0, SignInTimeoutInterval, 0);
            minTicks = TimeSpan.TicksPerMinute * 1;
            maxTicks = TimeSpan.TicksPerMinute * 60;

            if (signInSpan.Ticks > maxTicks || signInSpan.Ticks < minTicks)
            {
                IsValid = false;
                InvalidReason = Resources.SetSessionTimeout_Dialog_ValidationError_SignInTimeout;
            }
        }
        protected override void OnSetWebReceiver()
        {
            // Stored seconds are folded into minutes and leftover seconds, so 90 becomes 1 minute
            // 30 seconds. Sub-second parts are not kept.
            var tc = new TimeComponents(TimeSpan.FromSeconds(WebReceiverSiteSummary.CommTimeout));
            tc.RoundToMinutes();
            // Backing fields are written directly, bypassing the setters, so no PropertyChanged
            // events are raised here.
            commTimeoutMinutes = tc.Minutes;
            commTimeoutSeconds = tc.Seconds;

            // Stored minutes become whole hours plus leftover minutes, with days folded into
            // hours. For example, 1500 minutes becomes 25 hours 0 minutes.
            var sst = new TimeComponents(TimeSpan.FromMinutes(WebReceiverSiteSummary.SessionStateTimeout));
            sst.RoundToHours();
            sessionIntervalHours = sst.Hours;
            sessionIntervalMinutes = sst.Minutes;
            commAttempts = WebReceiverSiteSummary.CommAttempts;
            signInTimeoutInterval = WebReceiverSiteSummary.SignInTimeout;
        }

        public override void SaveChanges()
        {
            DoSaveChanges(WebReceiverSiteSummary);
        }

        public override void SaveChanges(SiteSummaryBase siteSummary)
        {
            DoSaveChanges(siteSummary);
        }

        private void DoSaveChanges(SiteSummaryBase siteSummary)
        {
            var timespan = new TimeSpan(SessionIntervalHours, SessionIntervalMinutes, 0);
            // The parts are recombined into total seconds, so 1 minute 30 seconds gives 90.
            double commTimeout = new TimeSpan(0, commTimeoutMinutes, commTimeoutSeconds).TotalSeconds;

            Logger.TraceInfo("SetSessionTimeoutViewModel.DoSaveChanges: Changing Session State Timeout to {0} minutes.", timespan);

            WebReceiversBL.SetSessionStateTimeout(siteSummary.IISSiteDetails, timespan.TotalMinutes, commAttempts, commTimeout, signInTimeoutInterval);
            var ws = siteSummary as WebReceiverSiteSummary;
            if (ws != null)
            {
                // Since the span is built from whole hours and minutes, TotalMinutes is already
                // whole and the cast loses nothing.
                ws.SessionStateTimeout = (int)timespan.TotalMinutes;
                ws.CommAttempts = commAttempts;
                ws.CommTimeout = commTimeout;
                // TimeOutInterval is not part of the validation or of the WebReceiversBL call. It
                // reaches only this summary field.
                ws.CommunicationTimeoutDuration = TimeOutInterval;
                ws.SignInTimeout = signInTimeoutInterval;
            }
        }

        public override string DisplayName
        {
            get { return Resources.ConfigureSessionSettings_Page_Name; }
        }
        public override string TitleText
        {
            get { return Resources.ConfigureSessionSettings_Page_Title; }
        }
        public override string DescriptionText
        {
            get { return Resources.ConfigureSessionSettings_Page_Description; }
        }
        #endregion
    }

    /// <summary>
    /// Wraps a TimeSpan. Each Round method folds all larger units into one target unit and keeps
    /// the smaller ones. Days, Hours, Minutes and Seconds stay zero until one of those methods
    /// runs, and milliseconds are always dropped.
    /// </summary>
    public class TimeComponents
    {
        public int Days { get; private set; }
        public int Hours { get; private set; }
        public int Minutes { get; private set; }
        public int Seconds { get; private set; }

        private TimeSpan Time { get; set; }

        public TimeComponents(int days, int hours, int minutes, int seconds)
        {
            Time = new TimeSpan(days, hours, minutes, seconds);
        }

        public TimeComponents(TimeSpan ts)
        {
            Time = ts;
        }

        public void RoundToHours()
        {
            // For example, 1 day 2 hours 30 minutes gives 26 hours and 30 minutes.
            int totalHours = Time.Days * 24 + Time.Hours;
            WriteValues(0, totalHours, Time.Minutes, Time.Seconds);
        }

        public void RoundToMinutes()
        {
            // For example, 1 day 2 hours 3 minutes 4 seconds gives (24 + 2) * 60 + 3 = 1563
            // minutes and 4 seconds.
            int totalMinutes = (Time.Days * 24 + Time.Hours) * 60 + Time.Minutes;
            WriteValues(0, 0, totalMinutes, Time.Seconds);
        }

        public void RoundToSeconds()
        {
            // The value held here is still total minutes. It becomes seconds on the next line: 1
            // hour 2 minutes 3 seconds gives 62, then 3720, then 3723.
            int totalSeconds = (Time.Days * 24 + Time.Hours) * 60 + Time.Minutes;
            totalSeconds = totalSeconds*60;
            totalSeconds += Time.Seconds;
            WriteValues(0, 0, 0, totalSeconds);
        }

        /// <summary>
        /// Sets all four components together, so values left from an earlier Round call never mix
        /// with the new ones.
        /// </summary>
        private void WriteValues(int days, int hours, int minutes, int seconds)
        {
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }
    }
}
