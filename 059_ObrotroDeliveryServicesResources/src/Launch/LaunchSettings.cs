namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    using System;
	using com.obrotro.wing.types;
	using com.obrotro.wing.util;

    public class LaunchSettings
    {
        /// <summary>
        /// Both constructors set ClientType to ICA_30 and create EuemMetrics. EuemMetrics has a
        /// private setter, so it is never null after construction.
        /// </summary>
        public LaunchSettings()
        {
            ClientType = ClientType.ICA_30;
            EuemMetrics = new EuemMetrics();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchSettings"/> class.
        /// </summary>
        /// <param name="metricsStart">The date/time to use for timing metrics.</param>
        public LaunchSettings(DateTime metricsStart)
        {
            // Same defaults as the parameterless constructor, except for the metrics start time.
            // Keep the two constructors in step when changing defaults.
            ClientType = ClientType.ICA_30;
            EuemMetrics = new EuemMetrics(metricsStart);
        }

        public string DeviceId { get; set; }

        public string ClientName { get; set; }

        public string ClientAddress { get; set; }

        public DisplaySize DisplaySize { get; set; }

        /// <summary>
        /// The nullable options stay null unless set, so a consumer can tell "not given" apart from
        /// false or a chosen value.
        /// </summary>
        public ColorDepth? ColorDepth { get; set; }

        public KeyPassthrough? KeyPassthrough { get; set; }

        public AudioQuality? AudioQuality { get; set; }

        public bool? SpecialFolderRedirection { get; set; }

        public bool? ClearTypeRemoting { get; set; }

        public bool? VirtualComPort { get; set; }

        public bool? ComPortMapping { get; set; }

        public bool? ClientPrinter { get; set; }

        public bool? ShowDesktopViewer { get; set; }

        public string Launcher { get; set; }

        public string Title { get; set; }

        public string Template { get; set; }

        public ClientType ClientType { get; set; }

        /// <summary>
        /// Is this launch part of a pre-launch request?
        /// </summary>
        public bool? IsPrelaunch { get; set; }

        /// <summary>
        /// Disable the funcionality of auto-logging off a machine when getting an unregistered disconnected session. 
        /// </summary>
        public bool? DisableAutoLogoff { get; set; }

        /// <summary>
        /// Gets or sets the tenant id being requested on this Launch
        /// </summary>
        public Guid ? TenantId { get; set; }

		/// <summary>
		/// Gets or sets the anonymous userid for this launch, if present
		/// </summary>
		public string AnonymousUserId { get; set; }

        /// <summary>
        /// Gets the EUEM metrics.
        /// </summary>
        public EuemMetrics EuemMetrics { get; private set; }

		public bool? IncludeCasData { get; set; }

		public bool? IncludeCasDsAuth { get; set; }
    }
}
