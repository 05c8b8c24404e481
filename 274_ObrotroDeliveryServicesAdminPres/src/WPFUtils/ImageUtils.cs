/*
 * Loads a System.Drawing bitmap from a WPF pack URI. If UriParser does not know the "pack" scheme,
 * it is registered so the Uri constructor accepts it. The resource stream comes from
 * Application.GetResourceStream and is wrapped in a Bitmap. Any failure along the way is traced
 * and swallowed, then turned into one generic Exception, so callers get either a bitmap or that
 * exception.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Resources;
using DBitmap = System.Drawing.Bitmap;

using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.WPFUtils
{
    // ReSharper disable InconsistentNaming
    public class ImageUtils
    {
        public static DBitmap GetBitmapFromPackUri([Localizable(false)] string uri)
        {
            DBitmap bitmap = null;

            try
            {
                // The pack scheme must be registered so that UriParser does not throw an exception.
                if (!UriParser.IsKnownScheme("pack"))
                {
                    UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority),
                                       "pack", -1);
                }

                Uri packUri = new Uri(uri);
                StreamResourceInfo resourceInfo = Application.GetResourceStream(packUri);
                // A null resource info leaves bitmap null, which reaches the throw below.
                if (resourceInfo != null)
                {
                    bitmap = new DBitmap(resourceInfo.Stream);
                }
            }
            catch (Exception e)
            {
                Logger.TraceException(e, "Error trying to read icon");
            }

            if (bitmap == null)
            {
                throw new Exception(Resources.ImageUtils_GetBitmapFromPackUri_Unable_to_find_bitmap_from_Uri);
            }

            return bitmap;
        }
    }
}
