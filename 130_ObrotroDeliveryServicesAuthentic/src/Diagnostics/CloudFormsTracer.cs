using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics
{
    /// <summary>
    /// The Cloud Forms Authentication tracer
    /// </summary>
    public static class CloudFormsTracer
    {
        #region Constants

        /// <summary>
        /// The tracer name for the Cloud Forms Authentication tracer
        /// </summary>
        public static readonly string CloudFormsAuthTracerName = TracerManager.OBROTRO_PREFIX + "CloudForms";

        #endregion

        #region Privates

        /// <summary>
        /// The Cloud Forms Authentication tracer
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(CloudFormsAuthTracerName);

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the Cloud Forms Authentication tracer
        /// </summary>
        /// <value>
        /// The Cloud Forms Authentication tracer.
        /// </value>
        public static Tracer Tracer
        {
            // The tracer is fetched once by name when the class is first used; every caller shares
            // that one instance.
            get
            {
                return InternalTracer;
            }
        }

        #endregion
    }
}
