/*
 * Holds process-wide UI state as static members: the current page and chosen flow, flags for
 * controller and health-check modes, and the bearer token and customer id. Reset sets page and
 * flow back to None and resets the upload and health-check contexts.
 */
using System.Windows.Controls;
using ScoutUtil.Utils.HealthCheck;
using ScoutUtil.Utils.TelemetryService;

namespace ScoutUtil.Utils
{
    public static class GlobalContext
    {
        private static ScoutPage currentPage;
        private static FlowType selectedFlowType;

        public static bool IsOnDDC { get; set; }

        public static bool ShowHealthCheckOnly { get; set; }

        public static string BearerToken { get; set; }

        public static string CustomerId { get; set; }

        public static bool IsCloudHealthCheck { get; set; }
        public static UserControl HomePage { get; set; }

        public static ScoutPage CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
            }
        }

        public static FlowType SelectedFlowType
        {
            get
            {
                return selectedFlowType;
            }
            set
            {
                selectedFlowType = value;
            }
        }

        /// <summary>
        /// The auto-properties are left untouched, including IsOnDDC, BearerToken, CustomerId and
        /// HomePage. Only flow, page and the two other contexts are cleared.
        /// </summary>
        public static void Reset()
        {
            GlobalContext.SelectedFlowType = FlowType.None;
            GlobalContext.CurrentPage = ScoutPage.None;
            UploadContext.Reset();
            HealthCheckContext.Reset();
        }
    }
}
