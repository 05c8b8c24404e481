/*
 * Holds the header and logon logo paths plus the header and link colors as plain strings. None of
 * these values is checked for format.
 */
namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class SiteStyle
    {
        public string HeaderLogoPath { get; set; }
        public string LogonLogoPath { get; set; }
        public string HeaderBackgroundColor { get; set; }
        public string HeaderForegroundColor { get; set; }
        public string LinkColor { get; set; }

        /// <summary>
        /// Copies all five strings. Because strings are immutable, this gives a fully independent
        /// copy.
        /// </summary>
        public SiteStyle Clone()
        {
            return new SiteStyle
                       {
                           HeaderBackgroundColor = HeaderBackgroundColor,
                           HeaderForegroundColor = HeaderForegroundColor,
                           HeaderLogoPath = HeaderLogoPath,
                           LinkColor = LinkColor,
                           LogonLogoPath = LogonLogoPath
                       };
        }
    }
}
