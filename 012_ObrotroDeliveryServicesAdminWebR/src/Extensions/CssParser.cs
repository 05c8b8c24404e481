/*
 * Reads theme settings from receiver CSS files under a web folder. It returns header colors, link
 * color and logo image paths in a StyleInfo, and tile background images keyed by app-bundle class.
 * Each public method picks a CSS folder and file-name pattern, then reads the whole of the newest
 * matching file. It regex-matches rule blocks and reduces them to a dictionary of class name to
 * attribute values. It then picks one value, resolving quoted image URLs against the CSS folder.
 * The class is static and holds only constants, so calls share no state and need no order.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    /// <summary>
    /// Parser class used to read CSS content.
    /// </summary>
    public static class CssParser
    {
        #region Fields and choosing css elements

        private const string BackgroundColorClassName = "theme-header-bgcolor";

        private const string BackgroundColorAttributeName = "background-color";

        private const string ForegroundColorClassName = "theme-header-color";

        private const string ForegroundColorAttributeName = "color";

        private const string LinkColorClassName = "theme-highlight-color";

        private const string LogonLogoClassName = "logon-logo-container";

        private const string HeaderLogoClassName = "logo-container";

        private const string ImageAttributeName = "background-image";

        private const string AppGroupImageIdentifier = "bundle_background";

        private const string HighDefImageIdentifier = "2x";
        
        /// <summary>
        /// Relative to the web folder; the backslash makes the combined path a Windows-style path.
        /// </summary>
        private const string CssFolderDefault = @"receiver\css";

        private const string CssFolderCustom = "custom";

        private const string FilePatternCustomStyles = "style.css";

        /// <summary>
        /// The wildcard covers whatever follows "min" in minified file names; GetCssContent picks
        /// the most recently written match.
        /// </summary>
        private const string FilePatternDefaultStyles = "ctxs.large-ui.min*.css";

        private const string FilePatternAppGroupStyles = "ctxs.small-ui.min*.css";

        /// <summary>
        /// Matches a selector such as .appBundle7 (one to three digits) through the first closing
        /// brace; singleline mode lets the body span lines.
        /// </summary>
        private const string CssPatternAppGroup = @"(?sm)\.appBundle\d{1,3}\s*{*[^}]*}";

        /// <summary>
        /// Format template: doubled braces become literal braces, so formatting with
        /// "logo-container" gives a pattern for ".is-hdpi .logo-container" up to the next "}".
        /// </summary>
        private const string CssPatternCustomStyle = @"(?sm)\.is-hdpi\s\.{0}*{{*[^}}]*}}";

        /// <summary>
        /// Format template for a plain ".{class}" rule, used for both colors and default logos; the
        /// match runs to the first "}" after the selector.
        /// </summary>
        private const string CssPatternDefaultStyle = @"(?sm)\.{0}*{{*[^}}]*}}";

        /// <summary>
        /// Removed from matched text so a custom high-DPI rule yields the bare class name as its
        /// dictionary key.
        /// </summary>
        private const string CssClassForCustomImage = ".is-hdpi";

        /// <summary>
        /// These fallbacks apply only on the default path and are returned as written, not resolved
        /// through GetAbsoluteImagePath.
        /// </summary>
        private const string DefaultValueLogonLogo = @"..\images\2x\ObrotroStoreFront_auth@2x_1B99A8ADCDDFD9AB.png";

        private const string DefaultValueHeaderLogo = @"..\images\2x\ObrotroReceiverLogo_Home@2x_3FEDFD700D66DF42.png";

        private const string DefaultValueHeaderBgColor = "#615A64";

        private const string DefaultValueHeaderFgColor = "#FFFFFF";

        private const string DefaultValueLinkColor = "#02A1C1";

        #endregion

        /// <summary>
        /// Gets the style information contained in CSS file.
        /// </summary>
        /// <param name="rfWebFolder">The rfWeb folder.</param>
        /// <param name="isForDefault">If set to <c>true</c> [is for default].</param>
        /// <returns>
        /// StyleInfo instance.
        /// </returns>
        public static StyleInfo GetStyleInformation(string rfWebFolder, bool isForDefault = true)
        {
            // Stay null when the folder is empty, so the custom path returns a StyleInfo of nulls
            // rather than fallbacks.
            string logonLogoPath = null, headerLogoPath = null, headerBg = null, headerFg = null, linkColor = null;

            if (!string.IsNullOrEmpty(rfWebFolder))
            {
                var cssFolder = isForDefault ? GetDefaultCssFolder(rfWebFolder) : GetCustomCssFolder(rfWebFolder);
                // Colors below always use the plain-class pattern, even on the custom path; only
                // logos switch to the .is-hdpi pattern.
                var cssFilenamePattern = isForDefault ? FilePatternDefaultStyles : FilePatternCustomStyles;

                var cssContent = GetCssContent(cssFolder, cssFilenamePattern);

                // GetLogoValue returns a raw CSS value such as url('../images/a.png'), and
                // GetAbsoluteImagePath turns it into a full file path.
                logonLogoPath = GetAbsoluteImagePath(cssFolder, GetLogoValue(cssContent, LogonLogoClassName, isForDefault));
                headerLogoPath = GetAbsoluteImagePath(cssFolder, GetLogoValue(cssContent, HeaderLogoClassName, isForDefault));
                
                var cssPattern = string.Format(CssPatternDefaultStyle, BackgroundColorClassName);
                headerBg = GetColorValue(GetAttributeValues(BackgroundColorAttributeName, cssContent, cssPattern));
                cssPattern = string.Format(CssPatternDefaultStyle, ForegroundColorClassName);
                headerFg = GetColorValue(GetAttributeValues(ForegroundColorAttributeName, cssContent, cssPattern));
                cssPattern = string.Format(CssPatternDefaultStyle, LinkColorClassName);
                linkColor = GetColorValue(GetAttributeValues(ForegroundColorAttributeName, cssContent, cssPattern));
            }

            // A field gets its fallback only when isForDefault is true and nothing was found; on
            // the custom path, missing values stay null or empty.
            return new StyleInfo
            {
                LogonLogoPath = isForDefault && string.IsNullOrEmpty(logonLogoPath) ? DefaultValueLogonLogo : logonLogoPath,
                HeaderLogoPath = isForDefault && string.IsNullOrEmpty(headerLogoPath) ? DefaultValueHeaderLogo : headerLogoPath,
                HeaderBackgroundColor = isForDefault && string.IsNullOrEmpty(headerBg) ? DefaultValueHeaderBgColor : headerBg,
                HeaderForegroundColor = isForDefault && string.IsNullOrEmpty(headerFg) ? DefaultValueHeaderFgColor : headerFg,
                LinkColor = isForDefault && string.IsNullOrEmpty(linkColor) ? DefaultValueLinkColor : linkColor
            };
        }

        /// <summary>
        /// Gets the tile images for AppGroups.
        /// </summary>
        /// <param name="rfWebFolder">The rfWeb folder.</param>
        /// <returns>
        /// Dictionary containing (BundleId:TilePath).
        /// </returns>
        public static Dictionary<string, string> GetAppGroupsTiles(string rfWebFolder)
        {
            Dictionary<string, string> tilesForAppGroups = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(rfWebFolder))
            {
                // App-group tiles are always read from the default CSS folder, using the small-UI
                // stylesheet.
                var cssFolder = GetDefaultCssFolder(rfWebFolder);

                var cssContent = GetCssContent(cssFolder, FilePatternAppGroupStyles);

                var matchingAttributes = GetAttributeValues(ImageAttributeName, cssContent, CssPatternAppGroup);

                foreach (var attributeValuesPair in matchingAttributes)
                {
                    // Only the value naming the bundle background is wanted; if a class has more
                    // than one such value, SingleOrDefault throws out of this method.
                    var registryNode = attributeValuesPair.Value.SingleOrDefault(val => val.Contains(AppGroupImageIdentifier));

                    if (!string.IsNullOrEmpty(registryNode))
                    {
                        registryNode = GetAbsoluteImagePath(cssFolder, registryNode);
                        // The key is the class name as parsed, for example "appBundle12", and the
                        // value is the resolved absolute image path.
                        tilesForAppGroups[attributeValuesPair.Key] = registryNode;
                    }
                }
            }

            return tilesForAppGroups;
        }

        #region Logo logic

        /// <summary>
        /// Gets the logo value.
        /// </summary>
        /// <param name="cssContent">Content of the CSS.</param>
        /// <param name="logoClassName">Name of the logo class.</param>
        /// <param name="isForDefault">if set to <c>true</c> [is for default].</param>
        /// <returns>Logo value or <c>string.Empty</c></returns>
        private static string GetLogoValue(string cssContent, string logoClassName, bool isForDefault)
        {
            string logoValue = string.Empty;

            // Custom stylesheets put logos under .is-hdpi, so a different selector pattern is
            // needed for them.
            var cssPattern = isForDefault ? 
                string.Format(CssPatternDefaultStyle, logoClassName) :
                string.Format(CssPatternCustomStyle, logoClassName);

            var matchingAttributes = GetAttributeValues(ImageAttributeName, cssContent, cssPattern);

            List<string> logoValues;
            // The lookup needs an exact key, so a selector written with a space before "{" is
            // stored under a different name and is not found.
            if (matchingAttributes.TryGetValue(logoClassName, out logoValues))
            {
                // Prefers a high-definition image, meaning a value containing "2x". Otherwise it
                // takes the last value collected, which comes from the latest matching rule in the
                // file.
                logoValue = logoValues.FirstOrDefault(value => value.Contains(HighDefImageIdentifier));

                if (string.IsNullOrEmpty(logoValue))
                {
                    logoValue = logoValues.LastOrDefault();
                }
            }

            return logoValue;
        }

        #endregion

        #region Reading css content

        /// <summary>
        /// Gets the default CSS folder inside the rfWeb folder.
        /// </summary>
        /// <param name="rfWebFolder">The rfWeb folder.</param>
        /// <returns>
        /// Default css folder.
        /// </returns>
        private static string GetDefaultCssFolder(string rfWebFolder)
        {
            // With web folder C:\web this gives C:\web\receiver\css.
            return Path.Combine(rfWebFolder, CssFolderDefault);
        }

        /// <summary>
        /// Gets the custom CSS folder inside the rfWeb folder.
        /// </summary>
        /// <param name="rfWebFolder">The rfWeb folder.</param>
        /// <returns>
        /// Custom css folder.
        /// </returns>
        private static string GetCustomCssFolder(string rfWebFolder)
        {
            return Path.Combine(rfWebFolder, CssFolderCustom);
        }

        /// <summary>
        /// Gets the latest CSS content.
        /// </summary>
        /// <param name="cssFolder">The CSS folder.</param>
        /// <param name="filenamePattern">The filename pattern.</param>
        /// <returns>
        /// Content of the most recently written matching file or <c>string.Empty</c>.
        /// </returns>
        private static string GetCssContent(string cssFolder, string filenamePattern)
        {
            string cssContent = string.Empty;

            // Only the newest file by last-write time is read. The directory listing is outside
            // the try block, so exceptions from it reach the caller.
            string latestFileUpdated = Directory.GetFiles(cssFolder, filenamePattern)
                .OrderByDescending(File.GetLastWriteTime)
                .FirstOrDefault();

            // File.Exists returns false for null, which covers the case where no file matched.
            if (File.Exists(latestFileUpdated))
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another process holds it
                    // open for writing.
                    using (var fs = new FileStream(latestFileUpdated, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            cssContent = sr.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return cssContent;
        }

        #endregion

        #region Information retrieval and extraction

        /// <summary>
        /// Gets the values of an attribute for the css classes matching the search pattern.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="cssContent">Content of the CSS.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <returns>
        /// Dictionary of class names and their attribute values, or empty dictionary.
        /// </returns>
        private static Dictionary<string, List<string>> GetAttributeValues(string attributeName, string cssContent, string searchPattern)
        {
            Dictionary<string, List<string>> attributeValueAssociation = new Dictionary<string, List<string>>();

            try
            {
                var matches = Regex.Matches(cssContent, searchPattern).Cast<Match>();

                // Blocks that do not mention the attribute name anywhere are skipped before any
                // parsing.
                foreach (var match in matches.Where(match => match.Value.Contains(attributeName)))
                {
                    string matchValue = match.Value;

                    // For ".is-hdpi .logo-container{...}", removing ".is-hdpi", trimming and
                    // dropping the leading dot leaves "logo-container{...}". Only
                    // Environment.NewLine sequences are stripped, so other line endings stay in
                    // the text.
                    matchValue = matchValue
                        .Replace(Environment.NewLine, string.Empty)
                        .Replace("\t", string.Empty)
                        .Replace(CssClassForCustomImage, string.Empty)
                        .Trim()
                        .TrimStart('.');

                    if (!string.IsNullOrEmpty(matchValue))
                    {
                        var startIndex = 0;
                        // The class name is everything before the first "{"; a block that starts
                        // with "{" gives length 0 and is skipped.
                        var stopIndex = matchValue.IndexOf("{", StringComparison.InvariantCultureIgnoreCase);
                        var length = stopIndex - startIndex;

                        if (startIndex >= 0 && stopIndex >= 0 && length > 0)
                        {
                            string className = matchValue.Substring(startIndex, stopIndex - startIndex);
                            // Removing every occurrence of the class name and the outer braces
                            // leaves just the declarations, for example
                            // "background-image:url('x.png')".
                            matchValue = matchValue
                                .Replace(className, string.Empty)
                                .TrimStart('{')
                                .TrimEnd('}');

                            var attributeListToAnalyze = matchValue.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                            // A declaration counts only if it starts with the name, so "color"
                            // does not match "background-color". Two matching declarations make
                            // SingleOrDefault throw, which ends parsing; the outer catch then
                            // returns what was already collected.
                            var desiredAttribute = attributeListToAnalyze.SingleOrDefault(x => x.StartsWith(attributeName));

                            if (!string.IsNullOrEmpty(desiredAttribute))
                            {
                                var attributeValues = desiredAttribute.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                                // Exactly two parts are required, so a value containing a colon,
                                // such as a data: or http: URL, is dropped.
                                if (attributeValues.Length == 2)
                                {
                                    string valueToAdd = attributeValues[1].Trim();
                                    List<string> resultList;
                                    if (attributeValueAssociation.TryGetValue(className, out resultList))
                                    {
                                        // Duplicate values per class are skipped, ignoring case,
                                        // so repeated rules add each distinct value only once.
                                        if (!resultList.Any(x => x.Equals(valueToAdd, StringComparison.InvariantCultureIgnoreCase)))
                                        {
                                            resultList.Add(valueToAdd);
                                        }
                                    }
                                    else
                                    {
                                        resultList = new List<string> { valueToAdd };
                                    }

                                    // This write stores the newly created list; for an existing
                                    // list it rewrites the same reference.
                                    attributeValueAssociation[className] = resultList;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return attributeValueAssociation;
        }

        /// <summary>
        /// Gets the absolute image path.
        /// </summary>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        /// Received value parsed. If invalid data provided, <c>string.Empty</c>.
        /// </returns>
        private static string GetAbsoluteImagePath(string parentPath, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Prefers single quotes and falls back to double quotes. The increment below turns a
            // missing quote (-1) into 0, so the stopIndex check is what rejects unquoted values.
            int startIndex = value.IndexOf("'", StringComparison.InvariantCultureIgnoreCase);

            if (startIndex < 0)
            {
                startIndex = value.IndexOf("\"", StringComparison.InvariantCultureIgnoreCase);
            }

            startIndex++;

            int stopIndex = value.LastIndexOf("'", StringComparison.InvariantCultureIgnoreCase);

            if (stopIndex < 0)
            {
                stopIndex = value.LastIndexOf("\"", StringComparison.InvariantCultureIgnoreCase);
            }

            // For "url('../images/a.png')", start is 5 and stop is 20, giving length 15 and the
            // text "../images/a.png".
            int length = stopIndex - startIndex;
            if (startIndex < 0 || stopIndex < 0 || length <= 0)
            {
                return string.Empty;
            }

            string imagePath = value.Substring(startIndex, length);
            if (string.IsNullOrEmpty(imagePath))
            {
                return string.Empty;
            }

            // Forward slashes become directory separators and GetFullPath resolves "..". So css
            // folder C:\web\receiver\css with ../images/a.png becomes
            // C:\web\receiver\images\a.png.
            return Path.GetFullPath(Path.Combine(parentPath, imagePath.Replace("/", Path.DirectorySeparatorChar.ToString())));
        }

        /// <summary>
        /// Gets the color value in string format, ex:#000000.
        /// </summary>
        /// <param name="attributeValueAssociation">The attribute value association.</param>
        /// <returns>
        /// Color value or string.Empty.
        /// </returns>
        private static string GetColorValue(Dictionary<string, List<string>> attributeValueAssociation)
        {
            try
            {
                // Uses the first dictionary entry and its first value without checking that it is
                // a color; an empty dictionary makes First throw, which returns an empty string.
                var first = attributeValueAssociation.First();
                return first.Value.FirstOrDefault();
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
