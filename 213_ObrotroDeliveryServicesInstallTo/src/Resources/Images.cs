using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.Resources
{
    /// <summary>
    /// Images shipped with the shared install tools. HelpIcon.png is a blank 16x16 placeholder for
    /// the help icon's picture, which the part did not carry.
    /// </summary>
    public static class Images
    {
        public static ImageSource HelpIcon
        {
            get
            {
                return new BitmapImage(new Uri(
                    "pack://application:,,,/Obrotro.DeliveryServices.Install.Tools.Shared;component/Resources/HelpIcon.png"));
            }
        }
    }
}
