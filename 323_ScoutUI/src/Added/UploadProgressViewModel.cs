// The upload page's view model: the callbacks the upload page hands it. The upload itself goes
// to the maker's cloud, which is not rebuilt here, and nothing in the program starts it.
using System;
using ScoutUtil.Utils.Common;

namespace ScoutUI.ViewModels
{
    internal class UploadProgressViewModel : BaseViewModel
    {
        public Action<UploadBundleSuccessEventArgs> OnUploadBundleSuccess;
        public Action<UploadBundleFailureEventArgs> OnUploadBundleFailure;
        public Action<UploadBundleCancelledEventArgs> OnUploadBundleCancelled;
        public Action<MaskBundleFailureEventArgs> OnMaskBundleFailure;
        public Action OnMaskBundleProgress;
        public Action OnMaskBundleCompleted;
    }
}
