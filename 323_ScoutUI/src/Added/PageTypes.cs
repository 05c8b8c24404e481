// Page contracts the ScoutUI pages and view models use: the page status, the back-page
// interface and the upload page's event arguments.
using System.Windows.Controls;

namespace ScoutUI
{
    /// <summary>
    /// A page that knows the page to go back to.
    /// </summary>
    public interface IBack
    {
        UserControl BackPage { get; }
    }
}

namespace ScoutUI.ViewModels
{
    /// <summary>
    /// The state of a collection or schedule page, set by its view model.
    /// </summary>
    public enum ActionPageStatus
    {
        TelemetryCollecting,
        TelemetryCollectDone,
        Scheduling,
        ScheduleDone
    }

    public class UploadBundleSuccessEventArgs
    {
        public string UploadID;
    }

    public class UploadBundleFailureEventArgs
    {
    }

    public class UploadBundleCancelledEventArgs
    {
    }
}
