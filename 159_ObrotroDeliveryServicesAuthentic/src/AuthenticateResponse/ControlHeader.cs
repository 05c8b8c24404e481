using System;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.AuthenticateResponse
{
    public static class ControlHeader
	{
        /// <summary>
        /// format for the status of an overall request
        /// </summary>
        private const string StatusFormat = "  <Status>{0}</Status>";

        /// <summary>
        /// format for the result of an overall request
        /// </summary>
        private const string ResultFormat = "  <Result>{0}</Result>";

        /// <summary>
        /// format for the overall state context element
        /// </summary>
        private const string StateContextFormat = "  <StateContext>{0}</StateContext>";

        /// <summary>
        /// singleton for an empty state context element
        /// </summary>
        private const string EmptyStateContext = "  <StateContext/>";

        /// <summary>
        /// format for the log message element
        /// </summary>
        private const string LogMessageFormat = "  <LogMessage>{0}</LogMessage>";

        public static string Render(string status, string result, string stateContext = null, string logMessage = null)
        {
            // Status and result are required. Null and empty both throw ArgumentNullException.
            if (string.IsNullOrEmpty(status))
            {
                throw new ArgumentNullException("status");
            }

            if (string.IsNullOrEmpty(result))
            {
                throw new ArgumentNullException("result");
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(StatusFormat, status));
            sb.AppendLine(string.Format(ResultFormat, result));
            //
            // Null or empty is allowed here as not all controllers do StateContext - maintain backwards compatibility
            // - use a singleton based on string.Empty when empty

            sb.AppendLine(string.IsNullOrEmpty(stateContext) ?
                EmptyStateContext :
                string.Format(StateContextFormat, stateContext));

            //
            // Log message is always optional

            if (!string.IsNullOrEmpty(logMessage))
            {
                sb.AppendLine(string.Format(LogMessageFormat, logMessage));
            }

            // Every line, the last one included, ends with a newline, unlike the Append-terminated
            // requirement blocks.
            return sb.ToString();
        }
	}
}
