namespace Obrotro.StoreFront.Model.Authentication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The WebView allowed Urls .NET collection
    /// </summary>
    public class WebViewAllowedUrls : List<WebViewAllowedUrl>, IConfigObject
    {
        #region IConfigurationObject

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public IConfigObject Clone()
        {
            var cloned = new WebViewAllowedUrls();
            // Each entry is cloned. The cast holds because WebViewAllowedUrl.Clone always returns
            // that type.
            ForEach(entry => cloned.Add((WebViewAllowedUrl)entry.Clone()));
            return cloned;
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

            var allowedLookups = configurationObject as WebViewAllowedUrls;
            if (allowedLookups == null)
            {
                throw new System.NullReferenceException("allowed");
            }

            // Existing entries are dropped first, so Set replaces the list rather than merging.
            // Entries are copied, not shared, and duplicates in the source are kept.
            Clear();

            foreach (WebViewAllowedUrl allowedLookup in allowedLookups)
            {
                var entry = new WebViewAllowedUrl();
                entry.Set(allowedLookup);
                Add(entry);
            }
        }

        /// <summary>
        /// Gets the interface represented by this object.
        /// </summary>
        /// <returns>Interface representation of this object</returns>
        public IConfigObject Get()
        {
            var allowed = new WebViewAllowedUrls();
            ForEach(entry => allowed.Add((WebViewAllowedUrl)entry.Get()));
            return allowed;
        }
        #endregion

        /// <summary>
        /// Adds the specified allowed url.
        /// </summary>
        /// <param name="allowed">The allowed url.</param>
        public void Add(string allowed)
        {
            // Null or empty strings are ignored rather than stored.
            if (string.IsNullOrEmpty(allowed))
            {
                return;
            }

            // Duplicates, ignoring case, are skipped. Example: with "Alpha" present, adding
            // "ALPHA" does nothing.
            var checkForExisting = Find(allowed);
            if (checkForExisting != null)
            {
                return;
            }

            Add(new WebViewAllowedUrl { AllowedUrl = allowed });
        }

        /// <summary>
        /// Finds the specified allowed url bu string.
        /// </summary>
        /// <param name="allowed">The allowed url.</param>
        /// <returns>WebViewAllowedUrl if found, null if not.</returns>
        public WebViewAllowedUrl Find(String allowed)
        {
            // Matching ignores case under the invariant culture. Null or empty input returns null
            // without searching.
            return String.IsNullOrEmpty(allowed) ?
                null :
                this.FirstOrDefault(wvUrl => wvUrl.AllowedUrl.Equals(allowed, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Removes the specified url.
        /// </summary>
        /// <param name="allowed">The allowed url.</param>
        public void Remove(String allowed)
        {
            WebViewAllowedUrl urlToRemove = Find(allowed);
            if (urlToRemove != null)
            {
                // Only the first match is removed. Add keeps duplicates out, but Set can bring
                // them in.
                Remove(urlToRemove);
            }
        }
    }
}
