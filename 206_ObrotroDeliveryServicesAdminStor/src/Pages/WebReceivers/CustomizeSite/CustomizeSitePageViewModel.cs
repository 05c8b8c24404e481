/*
 * Edits a web receiver's look: three colors plus header and logon logo paths. OnSetWebReceiver
 * loads the default and current styles from the site summary into bindable properties. The logo
 * setters check the image size and refresh the header preview. UpdateIsValidFlags checks that
 * chosen logo files exist. SaveChanges turns the colors into #RRGGBB strings, sends a StyleInfo
 * through the IWebReceiversBL resolved from IoC, and caches it on the summary. ClearCustomization
 * reloads the default style.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CustomizeSite
{
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
    using Microsoft.Practices.Composite.Presentation.Commands;

    using System;
    using System.Windows.Input;

    using System.Drawing;
    using MediaColor = System.Windows.Media.Color;
    using ColorConverter = System.Windows.Media.ColorConverter;

    /// <summary>
    /// Logic for the custom site page
    /// </summary>
    public class CustomizeSitePageViewModel : WebReceiverPageViewModelBase
    {
        #region Constants
        /// <summary>
        /// Largest header logo, in pixels, that does not raise IsHeaderLogoTooBig.
        /// </summary>
        private const int HeaderLogoResolutionWidth = 340;
        private const int HeaderLogoResolutionHeight = 80;

        /// <summary>
        /// Largest logon logo, in pixels, that does not raise IsLogonLogoTooBig.
        /// </summary>
        private const int LogonLogoResolutionWidth = 350;
        private const int LogonLogoResolutionHeight = 120;
        #endregion

        #region Private members
        private MediaColor headerBackgroundColor;
        private MediaColor headerIconAndTextColor;
        private MediaColor linkTextColor;

        private string logonLogoLocation;
        private string headerLogoLocation;
        /// <summary>
        /// Path the header preview shows: the chosen header logo when its file exists, otherwise
        /// the default logo.
        /// </summary>
        private string headerPreviewLogoLocation;

        private BrowseFileCommand browseLogonLogo;
        private BrowseFileCommand browseHeaderLogo;
        private ICommand clearCustomizedStyle;
        private bool isHeaderLogoTooBig;
        private bool isLogonLogoTooBig;

        /// <summary>
        /// Header logo path of the default style. The preview falls back to it when no usable
        /// custom logo is chosen.
        /// </summary>
        private string defaultHeaderLogoLocation;
        #endregion

        #region Properties
        public CustomizeSitePageViewModel()
        {
            // Starting both paths at empty runs the setters, so the too-big flags start false.
            // Because the default path is still null here, the header preview also starts null.
            LogonLogoLocation = string.Empty;
            HeaderLogoLocation = string.Empty;
        }

        public string DefaultHeaderLogoLocation
        {
            get { return this.defaultHeaderLogoLocation; }

            set
            {
                this.defaultHeaderLogoLocation = value;
                this.OnPropertyChanged("DefaultHeaderLogoLocation");
            }
        }

        #region Overriden Properties
        public override string DisplayName
        {
            get
            {
                return Properties.Resources.CustomizeSite_Page_Name;
            }
        }

        public override string TitleText
        {
            get
            {
                return Properties.Resources.CustomizeSite_Page_Title_Text;
            }
        }

        public override string DescriptionText
        {
            get
            {
                return Properties.Resources.CustomizeSite_Page_Description_Text;
            }
        }

        #endregion

        public ICommand ClearCustomizedStyle
        {
            // Created on first access and reused afterwards, so bindings always see the same
            // command instance.
            get { return this.clearCustomizedStyle ?? (this.clearCustomizedStyle = new DelegateCommand<object>(this.ClearCustomization)); }
        }

        public string HeaderPreviewLogoLocation 
        { 
            get { return this.headerPreviewLogoLocation; }

            set
            {
                this.headerPreviewLogoLocation = value;
                this.OnPropertyChanged("HeaderPreviewLogoLocation");
            }
        }

        public string LogonLogoLocation
        {
            get { return this.logonLogoLocation; }
            
            set
            {
                this.logonLogoLocation = value;
                // Recomputed on every assignment. For example, a 400x100 image exceeds the 350x120
                // limit in width, so the flag becomes true.
                this.IsLogonLogoTooBig = this.CheckDimensions(value, LogonLogoResolutionWidth, LogonLogoResolutionHeight);
                this.OnPropertyChanged("LogonLogoLocation");
            }
        }

        public string HeaderLogoLocation
        {
            get { return this.headerLogoLocation; }

            set
            {
                this.headerLogoLocation = value;
                this.IsHeaderLogoTooBig = this.CheckDimensions(value, HeaderLogoResolutionWidth, HeaderLogoResolutionHeight);
                // Must follow the assignment above, because SetPreviewLogoLocation reads
                // HeaderLogoLocation.
                this.SetPreviewLogoLocation();
                this.OnPropertyChanged("HeaderLogoLocation");
            }
        }

        public bool IsHeaderLogoTooBig
        {
            get
            {
                return this.isHeaderLogoTooBig;
            }

            set
            {
                this.isHeaderLogoTooBig = value;
                this.OnPropertyChanged("IsHeaderLogoTooBig");
            }
        }

        public bool IsLogonLogoTooBig
        {
            get
            {
                return this.isLogonLogoTooBig;
            }

            set
            {
                this.isLogonLogoTooBig = value;
                this.OnPropertyChanged("IsLogonLogoTooBig");
            }
        }

        public MediaColor HeaderBackgroundColor 
        {
            get { return this.headerBackgroundColor; }

            set
            {
                this.headerBackgroundColor = value;
                this.OnPropertyChanged("HeaderBackgroundColor");
            }
        }

        public MediaColor HeaderIconAndTextColor
        {
            get { return this.headerIconAndTextColor; }

            set
            {
                this.headerIconAndTextColor = value;
                this.OnPropertyChanged("HeaderIconAndTextColor");
            }
        }

        public MediaColor LinkTextColor
        {
            get { return this.linkTextColor; }

            set
            {
                this.linkTextColor = value;
                this.OnPropertyChanged("LinkTextColor");
            }
        }

        /// <summary>
        /// Style the site falls back to. It must be set before SetStyle runs, since SetStyle reads
        /// its colors and logo paths.
        /// </summary>
        private StyleInfo DefaultStyle { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true when the image is too big, meaning either side exceeds its limit. An empty
        /// or missing path returns false. The file is loaded through System.Drawing and disposed
        /// after its size is read.
        /// </summary>
        public bool CheckDimensions(string imagePath, int maxWidth, int maxHeight)
        {
            if (ValidateImagePath(imagePath))
            {
                // Check for resolution
                using (var imageData = Image.FromFile(imagePath))
                {
                    if (imageData.Width > maxWidth || imageData.Height > maxHeight)
                        return true;
                }
            }
                
            return false;
        }

        #endregion

        #region Commands
        /// <summary>
        /// Command for chosing to browse for the login logo
        /// </summary>
        public BrowseFileCommand BrowseLogonLogo
        {
            // Both browse commands are created lazily, each bound to its own logo slot.
            get { return this.browseLogonLogo ?? (this.browseLogonLogo = new BrowseFileCommand(this, LogoType.Logon)); }
        }

        /// <summary>
        /// Command for chosing to browse for the header logo
        /// </summary>
        public BrowseFileCommand BrowseHeaderLogo
        {
            get { return this.browseHeaderLogo ?? (this.browseHeaderLogo = new BrowseFileCommand(this, LogoType.Header)); }
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Starts from valid and lets each existing-file check clear the flag. The header check
        /// runs last, so when both files are missing its message is the one left in InvalidReason.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            this.IsValid = true;

            this.CheckFileExists(this.LogonLogoLocation, false);
            this.CheckFileExists(this.HeaderLogoLocation, true);
        }

        public override void SaveChanges()
        {
            var webReceiverBL = Obrotro.DeliveryServices.Admin.Utils.IoC.Resolve<IWebReceiversBL>();
            // Alpha is dropped from each color by ColorToHex. A semi-transparent color is saved as
            // its opaque #RRGGBB.
            var customStyle = new StyleInfo
                                  {
                                      HeaderBackgroundColor = this.ColorToHex(this.HeaderBackgroundColor.ToString()),
                                      HeaderForegroundColor = this.ColorToHex(this.HeaderIconAndTextColor.ToString()),
                                      LinkColor = this.ColorToHex(this.LinkTextColor.ToString()),
                                      HeaderLogoPath = this.HeaderLogoLocation,
                                      LogonLogoPath = this.LogonLogoLocation
                                  };

            // The business layer is written before the summary cache. If this call throws,
            // CustomStyle keeps its previous value.
            webReceiverBL.SetCustomStyle(((SiteSummaryBase)this.WebReceiverSiteSummary).IISSiteDetails, customStyle);
            this.WebReceiverSiteSummary.CustomStyle = customStyle;
        }

        protected override void OnSetWebReceiver()
        {
            // Order matters here. DefaultStyle and DefaultHeaderLogoLocation must be set before
            // SetStyle, whose header path assignment computes the preview and compares paths
            // against the defaults.
            DefaultStyle = this.WebReceiverSiteSummary.DefaultStyle;

            var currentStyle = this.WebReceiverSiteSummary.GetCurrentStyle();
            this.DefaultHeaderLogoLocation = DefaultStyle.HeaderLogoPath;
            this.HeaderPreviewLogoLocation = DefaultHeaderLogoLocation;
            this.SetStyle(currentStyle);
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Applies a picked file on the page's Dispatcher when one has been assigned.
        /// Dispatcher.Invoke runs synchronously, so the property is updated before this returns.
        /// Without a dispatcher it updates directly.
        /// </summary>
        internal void UpdateLogoLocation(string selectedFile, LogoType logoType)
        {
            if (Dispatcher != null)
            {
                Action action = () => this.UpdateLogoLocationImpl(selectedFile, logoType);
                Dispatcher.Invoke(action);
            }
            else
            {
                UpdateLogoLocationImpl(selectedFile, logoType);
            }
        }

        /// <summary>
        /// Routes the path to the matching logo property so its setter runs the size check. Any
        /// other LogoType is ignored.
        /// </summary>
        private void UpdateLogoLocationImpl(string selectedFile, LogoType logoType)
        {
            switch (logoType)
            {
                case LogoType.Logon:
                    LogonLogoLocation = selectedFile;
                    break;

                case LogoType.Header:
                    HeaderLogoLocation = selectedFile;
                    break;

                default:
                    break;
            }
        }

        private void SetPreviewLogoLocation()
        {
            // For example, an empty or missing header file shows DefaultHeaderLogoLocation
            // instead.
            this.HeaderPreviewLogoLocation = this.ValidateImagePath(this.HeaderLogoLocation) ? this.HeaderLogoLocation : DefaultHeaderLogoLocation;
        }

        private void CheckFileExists(string logoPath, bool isHeaderLogo)
        {
            // An empty path means no custom logo is set, which is valid.
            if (string.IsNullOrEmpty(logoPath))
            {
                return;
            }

            if (!File.Exists(logoPath))
            {
                this.IsValid = false;

                var branding = isHeaderLogo ?
                    Properties.Resources.CustomizeSiteControl_HeaderBrandingLine1 :
                    Properties.Resources.CustomizeSiteControl_LogoBrandingLine1;

                // The resource format string receives the branding text of whichever logo is
                // missing.
                this.InvalidReason = string.Format(Properties.Resources.CustomizeSiteControl_FileNotFound, branding);
            }
        }

        /// <summary>
        /// Converts colors from css format of #AARRGGBB/#RRGGBB to #RRGGBB, since SetCustomStyle only accepts #RRGGBB
        /// </summary>
        /// <param name="color">string in #AARRGGBB/#RRGGBB format</param>
        /// <returns>string in #RRGGBB format</returns>
        private string ColorToHex(string color)
        {
            // A WPF color's ToString gives #AARRGGBB, which has 9 characters. Removing the first
            // three drops the # and the alpha digits. For example, "#FF336699" becomes "#336699",
            // while a 7-character "#336699" passes through unchanged.
            if (color.Length > 7)
            {
                return string.Format("#{0}", color.Substring(3));
            }

            return color;
        }

        private void SetStyle(StyleInfo style)
        {
            // Each color is parsed in its own try. A bad value logs the error and falls back to
            // that one default color, leaving the others untouched. A default that also fails to
            // parse is not caught.
            try
            {
                this.HeaderBackgroundColor = this.ParseColorFromStyle(style.HeaderBackgroundColor);
            }
            catch (Exception e)
            {
                var reason = string.Format("Error parsing custom header background color - {0}. Displaying the default color.", style.HeaderBackgroundColor);
                Logger.LogException(e, reason);

                this.HeaderBackgroundColor = this.ParseColorFromStyle(DefaultStyle.HeaderBackgroundColor);
            }

            try
            {
                this.HeaderIconAndTextColor = this.ParseColorFromStyle(style.HeaderForegroundColor);
            }
            catch (Exception e)
            {
                var reason = string.Format("Error parsing custom header foreground color - {0}. Displaying the default color.", style.HeaderForegroundColor);
                Logger.LogException(e, reason);

                this.HeaderIconAndTextColor = this.ParseColorFromStyle(DefaultStyle.HeaderForegroundColor);
            }

            try
            {
                this.LinkTextColor = this.ParseColorFromStyle(style.LinkColor);
            }
            catch (Exception e)
            {
                var reason = string.Format("Error parsing custom link color - {0}. Displaying the default color.", style.LinkColor);
                Logger.LogException(e, reason);

                this.LinkTextColor = this.ParseColorFromStyle(DefaultStyle.LinkColor);
            }

            // A logo path equal to the default is shown as empty, meaning no custom logo.
            // Assigning through the setters reruns the size checks and the header preview.
            this.HeaderLogoLocation = style.HeaderLogoPath.Equals(DefaultStyle.HeaderLogoPath) ? string.Empty : style.HeaderLogoPath;
            this.LogonLogoLocation = style.LogonLogoPath.Equals(DefaultStyle.LogonLogoPath) ? string.Empty : style.LogonLogoPath;
        }

        private MediaColor ParseColorFromStyle(string styleColor)
        {
            // The "rgb" prefix check ignores case, so "RGB(...)" and "rgba(...)" go through the
            // channel parser. Hex or named colors go straight to the WPF ColorConverter.
            if (styleColor.StartsWith("rgb", true, CultureInfo.CurrentCulture))
            {
                var hexColor = this.ParseRGBValuetoHex(styleColor);
                return (MediaColor)ColorConverter.ConvertFromString(hexColor);
            }

            return (MediaColor)ColorConverter.ConvertFromString(styleColor);
        }

        private string ParseRGBValuetoHex(string rgbValue)
        {
            // Lowercasing first lets the prefix checks and removal match any input case.
            rgbValue = rgbValue.ToLower();
            var hasAlphaValue = rgbValue.StartsWith("rgba(");
            var trimmedValue = StringExtensions.TrimStartString(rgbValue, "rgb(");
            trimmedValue = StringExtensions.TrimStartString(trimmedValue, "rgba(");
            var valueOnly = trimmedValue.TrimEnd(')');
            // After the closing parenthesis is trimmed, splitting on commas gives red, green and
            // blue at indexes 0 to 2, and alpha at index 3 for rgba.
            var splitValues = valueOnly.Split(',');

            var redValue = this.ParseRGBValue(splitValues[0]);
            var greenValue = this.ParseRGBValue(splitValues[1]);
            var blueValue = this.ParseRGBValue(splitValues[2]);

            var alphaValue = string.Empty;
            if (hasAlphaValue)
            {
                var alphaString = splitValues[3];
                // Alpha is a 0 to 1 fraction scaled to 0 to 255 and truncated. For example, 0.5
                // gives 127.5, which becomes 127 and then "7F".
                var alphaDouble = double.Parse(alphaString, CultureInfo.InvariantCulture) * 255;

                alphaValue = ((int) alphaDouble).ToString("X2");
            }

            // Alpha goes first, giving #AARRGGBB, or #RRGGBB when there is none. Worked example:
            // rgba(255,0,128,0.5) gives "#7FFF0080".
            var hexColor = string.Format("#{0}{1}{2}{3}", alphaValue, redValue, greenValue, blueValue);
            return hexColor;
        }

        private string ParseRGBValue(string value)
        {
            // A percentage channel is scaled to 0 to 255 and truncated. For example, 50% gives
            // 127.5, which becomes 127 and then "7F".
            if (value.EndsWith("%"))
            {
                var trimmedPercentage = value.TrimEnd('%');
                return ((int)((double.Parse(trimmedPercentage, CultureInfo.InvariantCulture) / 100) * 255)).ToString("X2");
            }

            // A plain channel is parsed as an integer and written as two uppercase hex digits. For
            // example, 128 becomes "80".
            var intValue = int.Parse(value);
            return intValue.ToString("X2");
        }

        private void ClearCustomization(object obj)
        {
            var defaultStyle = this.WebReceiverSiteSummary.DefaultStyle;
            // Reloading the default style empties both logo paths, because they equal the
            // defaults, and resets all three colors.
            this.SetStyle(defaultStyle);

            // Points the preview directly at the default header logo path from the style just
            // applied.
            this.HeaderPreviewLogoLocation = defaultStyle.HeaderLogoPath;
        }

        /// <summary>
        /// Treats null or empty as invalid. Otherwise the path is valid only when the file exists
        /// on disk.
        /// </summary>
        private bool ValidateImagePath(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
                return false;

            return File.Exists(imagePath);
        }
        #endregion
    }
}
