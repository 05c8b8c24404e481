namespace Obrotro.DeliveryServices.InstallController
{
    using System;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    ///     Contains arguments for the progress event.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This class inherits from the <see cref="System.EventArgs" /> class.
    ///     </para>
    /// </remarks>
    public class ProgressArgs : EventArgs
    {
        /// <summary>
        ///     Gets or sets the maximum progress.
        /// </summary>
        /// <value>
        ///     The maximum progress.
        /// </value>
        public int MaximumProgress { get; set; }
        /// <summary>
        ///     Gets or sets the completed progress.
        /// </summary>
        /// <value>
        ///     The completed progress.
        /// </value>
        public int CompletedProgress { get; set; }

        /// <summary>
        ///     Gets or sets the session.
        /// </summary>
        /// <value>
        ///     The session.
        /// </value>
        public Session Session { get; set; }

        /// <summary>
        ///     Initializes a new instance of the ProgressArgs class.
        /// </summary>
        /// <param name="maximumProgress">
        ///     <para>
        ///         The maximum progress.
        ///     </para>
        /// </param>
        /// <param name="completedProgress">
        ///     <para>
        ///         The completed progress.
        ///     </para>
        /// </param>
        /// <param name="session">
        ///     <para>
        ///         The session.
        ///     </para>
        /// </param>
        public ProgressArgs(int maximumProgress, int completedProgress, Session session)
        {
            // Holds the values exactly as given; nothing checks that completed progress stays at
            // or below the maximum, so listeners must not assume it.
            MaximumProgress = maximumProgress;
            CompletedProgress = completedProgress;
            // The installer session travels with the event so a handler can log or report progress
            // through that same session.
            Session = session;
        }
    }
}
