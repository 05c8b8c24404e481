using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    public class WingIco : Obrotro.DeliveryServices.ResourcesCommon.Models.Images.IImageCollection
    {
        /// <summary>
        /// Ctor to initialize WingIco object with ico data
        /// </summary>
        /// <param name="icoData">ico data to initialize with</param>
        public WingIco(IcoData icoData)
        {
            if (icoData == null)
            {
                throw new ArgumentNullException("icoData");
            }

            if (icoData.Data == null)
            {
                throw new ArgumentException("icoData");
            }

            this.IcoBytes = icoData.Data;

            var grpIcoDirEntries = IcoConverter.ParseIcoBytes(this.IcoBytes) ?? new List<GRPICONDIRENTRY>();

            var icoEntries = (from grpIcoDirEntry in grpIcoDirEntries
                              select CreateIcoImageEntry(grpIcoDirEntry, this.IcoBytes)).ToList();

            this.IconEntries = new System.Collections.ObjectModel.ReadOnlyCollection<IcoImageEntry>(icoEntries);

            var imageMetaData = (from entry in IconEntries
                                 where entry.Width == entry.Height
                                 select new Obrotro.DeliveryServices.ResourcesCommon.Models.Images.ImageMetaData()
                                 {
                                     Size = entry.Width,
                                     ColorDepth = entry.BitDepth
                                 }).ToList();

            this.MetaData = new System.Collections.ObjectModel.ReadOnlyCollection<Obrotro.DeliveryServices.ResourcesCommon.Models.Images.ImageMetaData>(imageMetaData);

            this.Count = this.MetaData.Count;
        }

        /// <summary>
        /// Property that returns the count of icons in ico container
        /// </summary>
        public int Count
        {
            get;
            private set;
        }

        /// <summary>
        /// metdata of the image entries i.e. available sizes and its bitdepth
        /// Will return info of only square images
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Obrotro.DeliveryServices.ResourcesCommon.Models.Images.ImageMetaData> MetaData
        {
            get;
            private set;
        }

        /// <summary>
        /// Ico image content in bytes
        /// </summary>
        internal byte[] IcoBytes
        {
            get;
            private set;
        }

        /// <summary>
        /// Entries of image entries in the ico content
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<IcoImageEntry> IconEntries
        {
            get;
            private set;
        }

        /// <summary>
        /// Method that returns the ico content based on the required os version
        /// </summary>
        /// <param name="targetIconFormat">Required Os type i.e. win7/winXp</param>
        /// <returns>Ico image content based on the OS</returns>
        public Obrotro.DeliveryServices.ResourcesCommon.Models.Images.IImageContent GetIco(ResourcesCommon.Models.Images.OperatingSystemIconFormat targetIconFormat)
        {
            bool containsXpIncompatibleEntries = targetIconFormat.Equals(Obrotro.DeliveryServices.ResourcesCommon.Models.Images.OperatingSystemIconFormat.XP) &&
               this.IconEntries.Any((IcoImageEntry entry) => entry.EntryImageType.Equals(IcoImageEntry.ImageType.Png));

            if (containsXpIncompatibleEntries)
            {
                // we cannot convert Xp incompatible (XP:Windows XP)format entries to compatible format
                throw new InvalidOperationException("Unable to translate ico to XP format");
            }

            return new ImageContent(this.IcoBytes, Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat.Ico);
        }

        /// <summary>
        /// Method to get an image with desired dimensions and bitdepth from the ico
        /// </summary>
        /// <param name="desiredFormat">DesiredFormat</param>
        /// <param name="desiredSize">Desired size</param>
        /// <param name="desiredDepth">Desired bit depth</param>
        /// <returns>image content</returns>
        public Obrotro.DeliveryServices.ResourcesCommon.Models.Images.IImageContent GetImage(Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            if (desiredSize <= 0)
            {
                throw new ArgumentOutOfRangeException("desiredSize");
            }

            var desiredSystemImageFormat = ImageConverter.ConvertImageFormat(desiredFormat);
            if (desiredSystemImageFormat == null)
            {
                throw new ArgumentException("desiredFormat");
            }

            var bestEntry = this.FindBestEntry(desiredSize, desiredDepth ?? 32);

            if (bestEntry == null)
            {
                return null;
            }

            var icoImageData = this.GetImageStream(bestEntry, desiredSystemImageFormat, desiredSize);

            if (icoImageData == null)
            {
                return null;
            }

            return new ImageContent(icoImageData, desiredFormat);
        }

        /// <summary>
        /// Method to get image stream from image entry of ico content
        /// </summary>
        /// <param name="entry">Image entry</param>
        /// <param name="targetFormat">desiredFormat</param>
        /// <param name="targetSize">desired size</param>
        /// <returns>image content</returns>
        internal byte[] GetImageStream(IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            switch (entry.EntryImageType)
            {
                case IcoImageEntry.ImageType.Bitmap: // Any entry stored as a bitmap might not contain masking data for 32-bit values.
                    return this.GetImageStreamForBitmapEntry(entry, targetFormat, targetSize);
                case IcoImageEntry.ImageType.Png:
                    return this.GetImageStreamForPngEntry(entry, targetFormat, targetSize);
            }

            return null;
        }

        /// <summary>
        /// Method to get image content in desired format and size from ico entries store in PNG format
        /// </summary>
        /// <param name="entry">Selected image entry</param>
        /// <param name="targetFormat">Desired format</param>
        /// <param name="targetSize">DesiredSize</param>
        /// <returns>Image bytes</returns>
        private byte[] GetImageStreamForPngEntry(IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            using (var pngBitmapStream = new MemoryStream(this.IcoBytes, entry.DataStart, entry.DataLength))
            {
                using (var pngBitmap = new System.Drawing.Bitmap(pngBitmapStream))
                {
                    // Replace alpha transparency with a totally white background during the resize operation.
                    // This is required because in Gif format, transparency (for entries with transparency values < 240) is 
                    // handled rather poorly (becomes black for some reason) and hence we turn such pixels white.
                    if (System.Drawing.Imaging.ImageFormat.Gif.Equals(targetFormat))
                    {
                        System.Drawing.Color transparentBg = System.Drawing.Color.White;
                        int width = pngBitmap.Width;
                        int height = pngBitmap.Height;
                        for (int x = 0; x < width; x++)
                        {
                            for (int y = 0; y < height; y++)
                            {
                                if (pngBitmap.GetPixel(x, y).A < 240)
                                {
                                    pngBitmap.SetPixel(x, y, transparentBg);
                                }
                            }
                        }
                    }

                    using (System.Drawing.Image pngBmpSized = ImageConverter.ResizeImage(pngBitmap, targetSize, targetSize))
                    {
                        return ImageConverter.ConvertToFormat(pngBmpSized, targetFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Gets image stream for bitmap entry of an ico.
        /// All pixels in the full image are 
        ///      - Shifted up a row
        ///      - Flipped in the X direction
        /// All XOR values are followed by AND mask data that defines transparency data.
        /// The AND mask data is as follows:
        ///     AND mask pixel values - 0 transparent
        ///     AND mask pixel values - 1 non-transparent
        /// </summary>
        /// <param name="entry">Selected image entry</param>
        /// <param name="targetFormat">Desired format</param>
        /// <param name="targetSize">Desired size</param>
        /// <returns>Image content in bytes</returns>
        private byte[] GetImageStreamForBitmapEntry(IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            if (entry.BitDepth == 32 && System.Drawing.Imaging.ImageFormat.Png.Equals(targetFormat))
            {
                // .NET 3.5 does not have the ability to read PNGs with alpha transparency,
                // so we have to read the raw bitmap data and apply the alpha masking by hand.
                // The preconditions are met, so get the raw data and apply evil hacks.
                return Get32BppAlphaBitmapAsPng(this.IcoBytes, entry, targetSize);
            }
            else
            {
                return GetTransformedNonAlphaBitmapDataWithMask(this.IcoBytes, entry, targetFormat, targetSize);
            }
        }

        /// <summary>
        /// Method to get transformed unmasked bitmap in desired format and size
        /// This method uses the image mask to mask out specific pixels in the bitmap based on bitdepth
        /// </summary>
        /// <param name="icoBytes">bytes of ico entry</param>
        /// <param name="entry">Selected ico image entry</param>
        /// <param name="targetFormat">Traget image format i.e. png/gif/jpeg etc.</param>
        /// <param name="targetSize">Target size</param>
        /// <returns>image content in desired format</returns>
        private static byte[] GetTransformedNonAlphaBitmapDataWithMask(byte[] icoBytes, IcoImageEntry entry, System.Drawing.Imaging.ImageFormat targetFormat, int targetSize)
        {
            BITMAPINFOHEADER bitmapHdr;
            var maskedBmpBytes = WingIco.CreateUnmaskedBitmap(icoBytes, entry.DataStart, entry.DataLength, out bitmapHdr);

            if (maskedBmpBytes == null)
            {
                return null;
            }

            int width = bitmapHdr.biWidth;
            int height = bitmapHdr.biHeight / 2; // biHeight includes both the XOR and AND-masks; each appears to be the full height of the image.

            int expectedMaskLength = MaskReader.GetSize(width, height);
            int maskOffset = entry.DataStart + entry.DataLength - expectedMaskLength;

            var maskData = new WingIco.MaskReader(icoBytes, maskOffset, width, height);

            byte[] result = null;
            if (System.Drawing.Imaging.ImageFormat.Png.Equals(targetFormat))
            {
                // If we want to target a PNG setup, we mask it using alpha transparency (which is much cleaner than setting the transparent color)
                using (var unmaskedBitmap = WingIco.CopyImageToPixelFormat(maskedBmpBytes, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    maskData.ApplyUsingAlphaTransparency(unmaskedBitmap);
                    result = ImageConverter.ConvertImage(unmaskedBitmap, targetFormat, targetSize);
                }
            }
            else if (System.Drawing.Imaging.ImageFormat.Gif.Equals(targetFormat))
            {
                // If we want to target a GIF setup, we mask it using a transparent color.
                using (var unmaskedBitmap = WingIco.CopyImageToPixelFormat(maskedBmpBytes, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                {
                    maskData.ApplyUsingTransparentColor(unmaskedBitmap);
                    result = ImageConverter.ConvertImage(unmaskedBitmap, targetFormat, targetSize);
                }
            }
            else
            {
                return null; // Unable to convert, despite being able to mask.
            }

            return result;
        }

        /// <summary>
        /// Method to read data from ico image entry in png format and translate it with alpha transparency 
        /// </summary>
        /// <param name="icoBytes">Ico image bytes</param>
        /// <param name="entry">Image entry to be converted</param>
        /// <param name="targetSize">Target size</param>
        /// <returns>image content in bytes</returns>
        private static byte[] Get32BppAlphaBitmapAsPng(byte[] icoBytes, IcoImageEntry entry, int targetSize)
        {
            BITMAPINFOHEADER bitmapHdr = new BITMAPINFOHEADER();
            using (var memoryStream = new MemoryStream(icoBytes, entry.DataStart, entry.DataLength))
            {
                if (!bitmapHdr.Read(memoryStream))
                {
                    return null;
                }
            }

            int width = bitmapHdr.biWidth;
            int height = bitmapHdr.biHeight / 2; // biHeight includes both the XOR and AND-masks; each appears to be the full height of the image.
            int bpp = bitmapHdr.biBitCount;
            if (width <= 0 || height <= 0 || (long)width * bpp > int.MaxValue)
            {
                return null;
            }

            int stride = FindStrideBytes(width * bpp);

            // The pixel rows are read as 32bpp ARGB, so each row must hold 4 bytes per pixel
            // and all rows must lie within this entry's data.
            long pixelDataStart = (long)entry.DataStart + bitmapHdr.biSize;
            long entryEnd = (long)entry.DataStart + entry.DataLength;
            if (stride < (long)width * 4 || pixelDataStart + ((long)stride * height) > entryEnd || entryEnd > icoBytes.Length)
            {
                return null;
            }

            // Use .NET GDI+ data structures to format pixel data to make reads via Bitmap object work.
            var imageDataHandle = System.Runtime.InteropServices.GCHandle.Alloc(icoBytes, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                long body = entry.DataStart + bitmapHdr.biSize; // 'body' proceeds header, so use the header's length, then locate the raw data.
                IntPtr bodyBmp = (IntPtr)(imageDataHandle.AddrOfPinnedObject().ToInt64() + body);
                using (var bitmap_32argb = new System.Drawing.Bitmap(width, height, stride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, bodyBmp))
                {
                    bitmap_32argb.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX); // Bitmaps are stored such that coordinate (0,0) is at the lower left instead of the more normal upper left.

                    int maskOffset = (int)body + stride * height;
                    int maskEnd = (entry.DataStart + entry.DataLength);
                    int actualMaskLength = maskEnd - maskOffset;
                    int expectedMaskLength = MaskReader.GetSize(width, height);

                    // Act like we don't have a mask if the mask data doesn't match the reported length. This is good to still allow puny-sized images to be read.
                    if (actualMaskLength == expectedMaskLength)
                    {
                        var maskData = new WingIco.MaskReader(icoBytes, maskOffset, width, height);
                        maskData.ApplyUsingAlphaTransparency(bitmap_32argb);
                    }

                    return ImageConverter.ConvertImage(bitmap_32argb, System.Drawing.Imaging.ImageFormat.Png, targetSize);
                }
            }
            finally
            {
                imageDataHandle.Free();
            }
        }

        /// <summary>
        /// Method that gets the best image entry in case if exact match for the desired image not found
        /// Best entry is based on smaller size or the same size with higher bitDepth
        /// </summary>
        /// <param name="size">Desired size</param>
        /// <param name="depth">Desired depth</param>
        /// <returns>Best match from the ico file's image entries</returns>
        private IcoImageEntry FindBestEntry(int size, int depth)
        {
            // Ico images are normally generated with first having the highest quality and descending power.
            // We therefore take the existing quality in the event that no exact match is found.
            var requestedResult = this.IconEntries.FirstOrDefault(entry => entry.Width == size && entry.BitDepth == depth);
            if (requestedResult != null)
            {
                return requestedResult;
            }

            //  If there is no result with both the size and quality we are looking for,
            //  we will look for the best image given the requested size only, falling back
            //  to the closest quality when the requested size is not available.
            var scaledEntriesToFallback = this.IconEntries
                .GroupBy(entry => entry.Width)
                .Select(group => FindBestImage(group.ToList()))
                .OrderBy(entry => entry.Width)
                .ToArray();

            // Return the smallest exact match size first.
            var sizedFallbackResult = scaledEntriesToFallback.FirstOrDefault(info => info.Width == size);
            if (sizedFallbackResult != null)
            {
                return sizedFallbackResult;
            }

            // return the smallest next image which can be scaled to the desired size.
            var scaledDownFallback = scaledEntriesToFallback.FirstOrDefault(info => info.Width > size);
            if (scaledDownFallback != null)
            {
                return scaledDownFallback;
            }

            // Finally, return the largest image, which will be scaled up to the desired size.
            var scaledUpFallback = scaledEntriesToFallback.LastOrDefault(info => info.Width < (size));
            return scaledUpFallback;
        }

        /// <summary>
        /// Method to find the best image for an entry from images with same size but with different bit depths
        /// </summary>
        /// <param name="equalSizeImageEntries">list of images sorted based on size</param>
        /// <returns>Best image entry</returns>
        private static IcoImageEntry FindBestImage(IList<IcoImageEntry> equalSizeImageEntries)
        {
            // PNG entries are better - fancy fact check says that png entries always have the best image data.
            // Otherwise, it's the 'deepest' (32 bits per pixel) image.
            return equalSizeImageEntries
                .Where((image) => image.EntryImageType == IcoImageEntry.ImageType.Png)
                .OrderByDescending((image) => image.DataLength)
                .FirstOrDefault() ?? equalSizeImageEntries.OrderByDescending((image) => image.BitDepth).FirstOrDefault();
        }

        /// <summary>
        /// Method to create image entry from ico
        /// </summary>
        /// <param name="grpIconDirEntry">Grp ico dir entry</param>
        /// <param name="fullIcoData">Full ico image</param>
        /// <returns>Image entry</returns>
        private static IcoImageEntry CreateIcoImageEntry(GRPICONDIRENTRY grpIconDirEntry, byte[] fullIcoData)
        {
            int entryOffset = (int)grpIconDirEntry.dwImageOffset;
            int dataLength = Math.Min(fullIcoData.Length - entryOffset, (int)grpIconDirEntry.dwBytesInRes);

            using (var memoryStream = new MemoryStream(fullIcoData, entryOffset, dataLength))
            {
                // Determine whether the data stored in this entry is an individual PNG image or a bitmap.
                PngImageHeader pngHeader = new PngImageHeader();
                if (pngHeader.Read(memoryStream)) // Can we interpret the data as a PNG?
                {
                    // PNG icons appear to always have 32 bit levels of bit depth, which is why we always use 32 below.
                    var pngEntry = new IcoImageEntry()
                    {
                        Width = pngHeader.Width,
                        Height = pngHeader.Height,
                        DataStart = entryOffset,
                        DataLength = dataLength,
                        BitDepth = 32,
                        EntryImageType = IcoImageEntry.ImageType.Png
                    };

                    return pngEntry;
                }
            }

            // Because we aren't a PNG, we must be a bitmap.
            return new IcoImageEntry()
            {
                Width = grpIconDirEntry.bWidth,
                Height = grpIconDirEntry.bHeight,
                DataStart = entryOffset,
                DataLength = dataLength,
                BitDepth = grpIconDirEntry.wBitCount,
                EntryImageType = IcoImageEntry.ImageType.Bitmap
            };
        }

        /// <summary>
        /// Read the bitmap pixel data from the original ICO image.
        /// The bitmap pixel data are not anchored to (0, 0) since they may contain a mask image to
        /// mask out values, and include that in the bitmap pixel height because the mask image
        /// is the same size as the pixel data. Technically we have a full image, which is the
        /// total height of the bitmap image, but two bitmaps concatenated together vertically.
        /// The returned value is an degenerate image of the upper half of the pixel data.
        /// </summary>
        /// <param name="originalImageContent">The file content of the icon.</param>
        /// <param name="targetPixelFormat">Desired bit depth for this bitmap.</param>
        /// <returns>A master bitmap</returns>
        private static System.Drawing.Bitmap CopyImageToPixelFormat(byte[] originalImageContent, System.Drawing.Imaging.PixelFormat targetPixelFormat)
        {
            using (var memoryStream = new MemoryStream(originalImageContent))
            {
                using (var memoryImage = System.Drawing.Image.FromStream(memoryStream))
                {
                    return CopyImageToPixelFormat(memoryImage, targetPixelFormat);
                }
            }
        }

        private static System.Drawing.Bitmap CopyImageToPixelFormat(System.Drawing.Image originalImage, System.Drawing.Imaging.PixelFormat targetPixelFormat)
        {
            System.Drawing.Bitmap bitmap = null;

            try
            {
                bitmap = new System.Drawing.Bitmap(originalImage.Width, originalImage.Height, targetPixelFormat);
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.DrawImageUnscaled(originalImage, 0, 0);

                    return bitmap;
                }
            }
            catch (Exception)
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }

                throw;
            }
        }

        /// <summary>
        /// Creates a PNG image, with the caveat that the first row must be cutoff.
        /// Means total height will be bitmapHdr.height / 2.
        /// Or, one might say that there is no bitmap, and only a sandwich.
        /// </summary>
        /// <param name="icoBytes">The file content of the icon.</param>
        /// <param name="entryOffset">A pointer to the A.B. and S. bitmap.</param>
        /// <param name="entryLength">The length of the bitmap.</param>
        /// <param name="bitmapHdr">The bitmap header read from the entry.</param>
        private static byte[] CreateUnmaskedBitmap(byte[] icoBytes, int entryOffset, int entryLength, out BITMAPINFOHEADER bitmapHdr)
        {
            //  [---- ICO file header "ICONDIRENTRY" ----][---- contents ----]
            //  [------ BMPFILEHEADER -----]
            //  [---- BITMAPINFOHEADER ----]
            //  [-------- CONTENTS --------]
            using (var bitmapDataStream = new MemoryStream(icoBytes, entryOffset, entryLength))
            {
                bitmapHdr = new BITMAPINFOHEADER();
                if (!bitmapHdr.Read(bitmapDataStream))
                {
                    return null;
                }

                int width = bitmapHdr.biWidth;
                int height = bitmapHdr.biHeight / 2; // biHeight includes both the XOR and AND-masks; each appears to be the full height of the image.
                int bpp = bitmapHdr.biBitCount;
                int stride = FindStrideBytes(width * bpp);
                var imageByteCount = stride * height;
                int paletteSize = GetPaletteSizeBytes(bitmapHdr);
                uint dataSize = BMPFILEHEADER.StructSize + BITMAPINFOHEADER.StructSize;
                uint bodySize = (uint)(paletteSize + imageByteCount);
                var bmpFileHdr = new BMPFILEHEADER()
                {
                    Size = dataSize + bodySize,
                    Offset = dataSize
                };

                var bmpInfoHdr = new BITMAPINFOHEADER()
                {
                    biBitCount = bitmapHdr.biBitCount,
                    biClrUsed = bitmapHdr.biClrUsed,
                    biClrImportant = bitmapHdr.biClrImportant,
                    biCompression = bitmapHdr.biCompression,
                    biHeight = bitmapHdr.biHeight / 2, // biHeight includes both the XOR and AND-masks; each appears to be the full height of the image.
                    biPlanes = bitmapHdr.biPlanes,
                    biSize = bitmapHdr.biSize,
                    biSizeImage = bodySize,
                    biWidth = bitmapHdr.biWidth,
                    biXPelsPerMeter = bitmapHdr.biXPelsPerMeter,
                    biYPelsPerMeter = bitmapHdr.biYPelsPerMeter
                };

                using (var unmaskedMaster = new MemoryStream())
                {
                    bmpFileHdr.Write(unmaskedMaster);
                    bmpInfoHdr.Write(unmaskedMaster);
                    unmaskedMaster.Write(icoBytes, entryOffset + (int)bitmapDataStream.Position, (int)bodySize);
                    return unmaskedMaster.ToArray();
                }
            }
        }

        private static int GetPaletteSizeBytes(BITMAPINFOHEADER bitmapHdr)
        {
            int bpp = bitmapHdr.biBitCount;
            if (bpp >= 16)
            {
                return 0;
            }

            int colorCount = (int)bitmapHdr.biClrUsed;
            if (colorCount == 0)
            {
                colorCount = 1 << bpp;
            }

            return colorCount * 4; // 4 bytes per color
        }

        private static int FindStrideBytes(int bits)
        {
            return 4 * ((bits + 31) / 32);
        }

        /// <summary>
        /// Gets the evil mask data out of this image, for use when supporting old Windows XP style icos.
        /// </summary>
        class MaskReader
        {
            readonly int stride;
            readonly byte[] buffer;
            readonly int maskStart;
            readonly int width;
            readonly int height;

            static readonly int[] BitMasks = new int[] { 0x80, 0x40, 0x20, 0x10, 0x8, 0x4, 0x2, 0x1 };

            public MaskReader(byte[] bytes, int maskOffset, int width, int height)
            {
                this.width = width;
                this.height = height;
                this.stride = FindStrideBytes(width);
                this.buffer = bytes;
                this.maskStart = maskOffset;
            }

            public static int GetSize(int width, int height)
            {
                return FindStrideBytes(width) * height;
            }

            public void ApplyUsingAlphaTransparency(System.Drawing.Bitmap bitmap)
            {
                if (bitmap.Width != this.width || bitmap.Height != this.height)
                {
                    throw new ArgumentOutOfRangeException("bitmap");
                }

                for (int y = 0; y < bitmap.Height; ++y)
                {
                    for (int x = 0; x < bitmap.Width; ++x)
                    {
                        if (!this.IsMaskSet(x, y))
                        {
                            var color = bitmap.GetPixel(x, y);
                            bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(0, color.R, color.G, color.B));
                        }
                    }
                }
            }

            public void ApplyUsingTransparentColor(System.Drawing.Bitmap bitmap)
            {
                if (bitmap.Width != this.width || bitmap.Height != this.height)
                {
                    throw new ArgumentOutOfRangeException("bitmap");
                }

                var transparentColor = System.Drawing.Color.White; // The image will be resaved and reloaded, so it doesn't really matter if it is this color or not.
                for (int y = 0; y < bitmap.Height; ++y)
                {
                    for (int x = 0; x < bitmap.Width; ++x)
                    {
                        if (!this.IsMaskSet(x, y))
                        {
                            bitmap.SetPixel(x, y, transparentColor);
                        }
                    }
                }
            }

            private bool IsMaskSet(int x, int y)
            {
                // Masking images are also flipped at the 'y' axis
                int index = maskStart + ((height - (y + 1)) * this.stride) + (x / 8);
                int shift = x % 8;
                var mask = buffer[index];
                return (mask & BitMasks[shift]) == 0;
            }
        }
    }
}
