namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AdvancedSettings
{
    /// <summary>
    /// Each value equals its edge length in pixels, so a cast to int gives the size, e.g. _48 gives
    /// 48.
    /// </summary>
    public enum IconSize
    {
        /// <summary>
        /// 16x16px
        /// </summary>
        _16 = 16,

        /// <summary>
        /// 24x24px
        /// </summary>
        _24 = 24,

        /// <summary>
        /// 32x32px
        /// </summary>
        _32 = 32,

        /// <summary>
        /// 48x48px
        /// </summary>
        _48 = 48,

        /// <summary>
        /// 64x64px
        /// </summary>
        _64 = 64,

        /// <summary>
        /// 96x96px
        /// </summary>
        _96 = 96,

        /// <summary>
        /// 128x128px
        /// </summary>
        _128 = 128,

        /// <summary>
        /// 256x256px
        /// </summary>
        _256 = 256,

        /// <summary>
        /// 512x512px
        /// </summary>
        _512 = 512
    }
}
