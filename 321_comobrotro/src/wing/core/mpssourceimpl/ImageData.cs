
namespace com.obrotro.wing.core.mpssourceimpl {
    /// <summary>
    /// Storage for raw image data
    /// </summary>
    public class ImageData {

        /// <summary>
        /// A missing image
        /// </summary>
        public static readonly ImageData MissingImage;

        /// <summary>
        /// The shared placeholder image is built once from embedded resources. Its hash is fixed,
        /// so it must be kept in step with those resources.
        /// </summary>
        static ImageData() {
            MissingImage = new ImageData() {
                IconData = new System.Collections.Generic.List<Icon>() {
                    new Icon4Bpp(System.Convert.FromBase64String(Private.Properties.DoNotTranslateResources.missing_raw_32_4), 32)
                },
                FullIconData = new IcoData(Private.Properties.DoNotTranslateResources.missing_icodata),
                FullIconHash = "gfYPFS0beSqoTyKUoxP+c/wlMTI="
            };
        }

        /// <param name="app">must not be null</param>
        public ImageData(core.xmlclient.types.App app)
        {
            if (app == null)
            {
                throw new System.ArgumentNullException("app");
            }
            // These are taken as references to the app's lists, and FullIconHash stays null on
            // this path.
            IconData = app.IconData;
            FullIconData = app.FullIconData;
        }

        /// <summary>
        /// Used only for building MissingImage.
        /// </summary>
        private ImageData()
        {

        }

        /// <summary>
        /// 2BPP or 4BPP
        /// </summary>
        public System.Collections.Generic.List<Icon> IconData { get; private set; }

        /// <summary>
        /// 24 bits to 32 bits
        /// </summary>
        public IcoData FullIconData { get; private set; }

        /// <summary>
        /// Hash of the full icon image, or null if the source doesn't return one
        /// </summary>
        public string FullIconHash { get; private set; }
    }
}
