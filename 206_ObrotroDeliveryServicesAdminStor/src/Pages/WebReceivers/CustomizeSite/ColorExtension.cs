/*
 * Converts a System.Drawing.Color to a WPF media color by parsing the color's Name with the WPF
 * ColorConverter. It falls back to opaque black when the converter returns null.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CustomizeSite
{
    using System.Drawing;

    using MediaColor = System.Windows.Media.Color;
    using ColorConverter = System.Windows.Media.ColorConverter;

    public static class ColorExtension
    {
        public static MediaColor ToMedia(this Color color)
        {
            var value = ColorConverter.ConvertFromString(color.Name);
            if (value != null)
            {
                return (MediaColor)value;
            }

            return MediaColor.FromRgb(0, 0, 0);
        }
    }
}
