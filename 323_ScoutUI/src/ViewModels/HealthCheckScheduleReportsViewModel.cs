/*
 * Loads the scheduled health check reports once, when the view model is built, and exposes them as
 * bindable properties together with a status message and an icon path. The constructor asks
 * HealthCheckScheduleUtil for the list and passes an error string by reference. A non-empty error
 * leaves the list empty and shows the warning icon and failure text. Otherwise the list is
 * replaced and the success text is filled with the report count.
 */
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using ScoutUtil.Utils.TelemetryService;
using ScoutUtil.Utils.ZipFile;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Windows;
using System.Collections.ObjectModel;
using ScoutUtil.Utils.DataMasking;

using ScoutUtil.Properties;

namespace ScoutUI.ViewModels
{
    class HealthCheckScheduleReportsViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so bindings see a non-null list even when loading fails.
        /// </summary>
        private ObservableCollection<HealthCheckReport> _scheduleReportList = new ObservableCollection<HealthCheckReport>();
        public ObservableCollection<HealthCheckReport> ScheduleReportList
        {
            get { return _scheduleReportList; }
            set
            {
                _scheduleReportList = value;
                OnPropertyChanged("ScheduleReportList");
            }
        }

        private String _reportsStatusText;
        public String ReportsStatusText
        {
            get { return _reportsStatusText; }
            set
            {
                _reportsStatusText = value;
                OnPropertyChanged("ReportsStatusText");
            }
        }

        private String _statusImageSrc;
        public String StatusImageSrc
        {
            get { return _statusImageSrc; }
            set
            {
                _statusImageSrc = value;
                OnPropertyChanged("StatusImageSrc");
            }
        }

        public HealthCheckScheduleReportsViewModel()
        {
            // The utility fills this by reference; any non-empty value counts as failure, whatever
            // the returned list holds.
            string error = "";
            List<HealthCheckReport> reportList = HealthCheckScheduleUtil.GetScheduleHealthCheckReports(ref error);
            if (!String.IsNullOrEmpty(error))
            {
                Logging.Debug("Error happened while loading schedule health check reports");
                StatusImageSrc = "/Images/Icon/Warning.png";
                ReportsStatusText = ScoutUtil.Properties.Resources.CHC_ScheduleResults_LoadStatusText_Failed;
                return;
            }

            // Assigning through the property raises the change notification for the new collection
            // instance, which bound views need to pick it up.
            ScheduleReportList = new ObservableCollection<HealthCheckReport>(reportList);
            int healthReportListCount = ScheduleReportList.Count;
            StatusImageSrc = "Images/Control/info.png";
            // With 3 reports, for example, the count 3 fills the placeholder of the success
            // resource string.
            ReportsStatusText = String.Format(ScoutUtil.Properties.Resources.CHC_ScheduleResults_LoadStatusText_Success, healthReportListCount);
        }
    }
}
