namespace Obrotro.StoreFrontConfiguration.Model.Common
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Represents a Shared trace listener that is defined in the config.
    /// </summary>
    public class SharedListener : IConfigObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharedListener"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="initializeData">The initialize data.</param>
        /// <param name="maxFileSize">the maximum file size</param>
        /// <param name="fileCount">The amount of backup logfiles.</param>
        /// <param name="hostBaseUrl">The host base url.</param>
        /// <param name="serviceType">The service type.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="endPointUrl">The end point url.</param>
        /// <param name="cloudProvider">The cloud provider.</param>
        /// <param name="authToken">The authentication token.</param>
        /// <param name="flushInterval">The flush interval.</param>
        /// <param name="tracesPerRequest">The number of traces per request.</param>
        public SharedListener(string name,
            string type,
            string initializeData,
            long maxFileSize,
            int fileCount,
            string hostBaseUrl = null,
            string serviceType = null,
            string siteId = null,
            string endPointUrl = null,
            string cloudProvider = null,
            string authToken = null,
            long flushInterval = 0,
            int tracesPerRequest = 0)
        {
            // Arguments are stored as given, with no null or range checks. maxFileSize lands in
            // MaxFileSizeKb, in kilobytes as read from maxFileSizeKB.
            this.Name = name;
            this.Type = type;
            this.InitializeData = initializeData;
            this.MaxFileSizeKb = maxFileSize;
            this.HostBaseUrl = hostBaseUrl;
            this.ServiceType = serviceType;
            this.SiteId = siteId;
            this.EndPointUrl = endPointUrl;
            this.CloudProvider = cloudProvider;
            this.AuthToken = authToken;
            this.FlushInterval = flushInterval;
            this.TracesPerRequest = tracesPerRequest;
            this.FileCount = fileCount;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the initialize data.
        /// </summary>
        /// <value>
        /// The initialize data.
        /// </value>
        public string InitializeData { get; set; }

        /// <summary>
        /// Gets or sets the maximum file size.
        /// </summary>
        /// <value>
        /// The maximum file size.
        /// </value>
        public long MaxFileSizeKb { get; set; }

        /// <summary>
        /// Cloud-only settings are filled and written back only on cloud servers, and elsewhere
        /// stay null or zero. When read from a file without the attribute, the string ones hold
        /// "empty..." markers.
        /// </summary>
        public string HostBaseUrl { get; set; }
        public string ServiceType { get; set; }
        public string SiteId { get; set; }
        public string EndPointUrl { get; set; }
        public string CloudProvider { get; set; }
        public string AuthToken { get; set; }
        public long FlushInterval { get; set; }
        public int TracesPerRequest { get; set; }

        /// <summary>
        /// Gets or sets the amount of backup logfiles.
        /// </summary>
        /// <value>
        /// The amount of backup logfiles.
        /// </value>
        public int FileCount { get; set; }

        /// <summary>
        /// Makes a deep copy of the listener.
        /// </summary>
        /// <returns>
        /// Returns a deep copy of this listener.
        /// </returns>
        public SharedListener Clone()
        {
            // The argument order must match the constructor: fileCount is fifth, before the cloud
            // settings, although FileCount is assigned last.
            return new SharedListener(
                this.Name,
                this.Type,
                this.InitializeData,
                this.MaxFileSizeKb,
                this.FileCount,
                this.HostBaseUrl,
                this.ServiceType,
                this.SiteId,
                this.EndPointUrl,
                this.CloudProvider,
                this.AuthToken,
                this.FlushInterval,
                this.TracesPerRequest);
        }
    }
}
