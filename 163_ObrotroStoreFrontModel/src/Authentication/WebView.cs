namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// WebView .NET class
    /// </summary>
    public class WebView : IConfigObject
    {
        /// <summary>
        /// Gets or sets the allowed return URLs.
        /// </summary>
        public WebViewAllowedUrls AllowedReturnUrls { get; set; }

        #region interface IConfigurationObject

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public IConfigObject Clone()
        {
            // The cast holds because WebViewAllowedUrls.Clone always returns a WebViewAllowedUrls.
            return new WebView { AllowedReturnUrls = (WebViewAllowedUrls)AllowedReturnUrls.Clone() };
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

            var webview = configurationObject as WebView;
            if (webview == null)
            {
                // A non-null argument of another type fails with NullReferenceException rather
                // than being ignored.
                throw new System.NullReferenceException("WebView");
            }
            // Copies the URLs into this instance's existing list, which must be non-null. The
            // argument's list is not shared afterwards.
            AllowedReturnUrls.Set(webview.AllowedReturnUrls);
        }

        /// <summary>
        /// Gets the interface represented by this object.
        /// </summary>
        /// <returns>Interface representation of this object</returns>
        public IConfigObject Get()
        {
            return new WebView { AllowedReturnUrls = (WebViewAllowedUrls)AllowedReturnUrls.Get() };
        }
        #endregion
    }
}
