namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The WebView allowed URLs .NET class.
    /// </summary>
    public class WebViewAllowedUrl : IConfigObject
    {
        /// <summary>
        /// Gets or sets the allowed URL.
        /// </summary>
        public string AllowedUrl { get; set; }

        #region interface IConfigurationObject

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public IConfigObject Clone()
        {
            // Clone and Get build the same copy, because AllowedUrl is the only state.
            return new WebViewAllowedUrl { AllowedUrl = AllowedUrl };
        }

        /// <summary>
        /// Sets this object with the interface specified by parameter.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new System.ArgumentNullException("configurationObject");
            }

            var url = configurationObject as WebViewAllowedUrl;
            if (url == null)
            {
                // A non-null argument of another type fails with NullReferenceException rather
                // than being ignored.
                throw new System.NullReferenceException("allowed");
            }
            // Only the string is copied, so this entry stays independent of the argument.
            AllowedUrl = url.AllowedUrl;
        }

        /// <summary>
        /// Gets the interface represented by this object.
        /// </summary>
        /// <returns>Interface representation of this object</returns>
        public IConfigObject Get()
        {
            return new WebViewAllowedUrl { AllowedUrl = AllowedUrl };
        }
        #endregion
    }
}
