namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements
{
    using System;
    using System.Text;

    /// <summary>
    /// Defines a set of elements describing a prompt for credentiasl, containing multiple fields for
    /// requirement responses.
    /// </summary>
    public static class WebViewCredential
    {
        /// <summary>
        /// Template for rendering credentials.
        /// </summary>
        private static readonly string WebViewTypeXml = string.Format("          <Type>{0}</Type>", CredentialType.WebView);

        /// <summary>
        /// The start of the credential element.
        /// </summary>
        private const string CredentialStart = @"        <Credential>";

        /// <summary>
        /// The <ID> format to include in the credential element.
        /// </summary>
        private const string IdFormat = @"          <ID>{0}</ID>";

        /// <summary>
        /// The <SaveID> format to include in the credential element.
        /// </summary>
        private const string SaveIdFormat = @"          <SaveID>{0}</SaveID>";

        /// <summary>
        /// The start of the web view element.
        /// </summary>
        private const string WebViewStart = @"          <wv:WebView xmlns:wv='http://obrotro.com/authentication/response/webview/1'>";
        private const string WebViewStartUrlFormat = @"          <wv:StartUrl>{0}</wv:StartUrl>";
        private const string WebViewPostDataFormat = @"          <wv:PostData>{0}</wv:PostData>";
        private const string WebViewEnd = @"          </wv:WebView>";

        /// <summary>
        /// The end of the credential element.
        /// </summary>
        private const string CredentialEnd = @"        </Credential>";

        /// <summary>
        /// Renders an Xml WebView element for a requirement to display a webview credential.
        /// </summary>
        /// <param name="startUrl">The URL for the web view to start from.</param>
        /// <param name="postData">Optional postdata</param>
        /// <param name="id">The given ID for the webview.</param>
        /// <param name="saveId">The given save ID for the webview.</param>
        /// <returns>A credential prompt.</returns>
        public static string Render(string startUrl, string postData, string id, string saveId)
        {
            // White space counts as missing because a web view needs a start address.
            if(string.IsNullOrWhiteSpace(startUrl))
            {
                throw new ArgumentNullException("startUrl");
            }

            var builder = new StringBuilder();
            builder.AppendLine(CredentialStart);
            // ID and SaveID are left out when empty rather than written as empty elements.
            if (!string.IsNullOrEmpty(id))
            {
                builder.AppendLine(string.Format(IdFormat, id));
            }
            if (!string.IsNullOrEmpty(saveId))
            {
                builder.AppendLine(string.Format(SaveIdFormat, saveId));
            }

            builder.AppendLine(WebViewTypeXml);
            // Append rather than AppendLine puts the StartUrl element on the same line as the
            // WebView start tag; the XML stays valid.
            builder.Append(WebViewStart);
            builder.AppendLine(string.Format(WebViewStartUrlFormat, startUrl));
            // Post data is optional and, like the start URL, is inserted without XML escaping, so
            // callers must pass text that is already safe for XML.
            if (!string.IsNullOrWhiteSpace(postData))
            {
                builder.AppendLine(string.Format(WebViewPostDataFormat, postData));
            }
            // The closing tags are appended without line breaks, so callers that add their own
            // line break end the element cleanly.
            builder.Append(WebViewEnd);
            builder.Append(CredentialEnd);
            return builder.ToString();
        }
    }
}
