using System;
using System.Globalization;
using System.Text;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Turns exceptions into messages that can be shown to the user.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Gets the exception's message followed by the messages of its inner exceptions, one a line.
        /// The inner messages are left out when the exception asks to hide its error details.
        /// </summary>
        /// <param name="exception">The exception to describe.</param>
        public static string GetFriendlyExceptionMessage(Exception exception)
        {
            if (exception == null) throw new ArgumentNullException("exception");

            var sb = new StringBuilder(string.Format(CultureInfo.CurrentCulture, Resources.ExceptionHelper_Exception, exception.Message));
            var hideDetails = exception as IHideErrorDetails;
            if (hideDetails == null || !hideDetails.HideErrorDetails)
            {
                for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
                {
                    sb.AppendLine().Append(string.Format(CultureInfo.CurrentCulture, Resources.ExceptionHelper_InnerException, inner.Message));
                }
            }
            return sb.ToString();
        }
    }
}
