namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// One image of an ICO file: its size, bit depth, kind and where its data sits in the file.
    /// </summary>
    internal class IcoImageEntry
    {
        internal enum ImageType
        {
            Bitmap,
            Png
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public int BitDepth { get; set; }

        public int DataStart { get; set; }

        public int DataLength { get; set; }

        public ImageType EntryImageType { get; set; }
    }
}
