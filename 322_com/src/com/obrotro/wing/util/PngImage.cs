using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// A class that allow the retrieval of bytes for PNG image data.
	/// </summary>
	public class PngImage
	{
		private readonly byte[] pnData;
		private readonly int width, height;

		/// <summary>
		/// Constructs a PNG image wrapper class for a byte array with image data, with known dimensions.
		/// </summary>
		/// <param name="pnData">The byte array of image data.</param>
		/// <param name="width">The width of the PNG image, in pixels.</param>
		/// <param name="height">The height of the PNG image, in pixels.</param>
		public PngImage(byte[] pnData, int width, int height)
		{
			this.pnData = pnData;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Gets the bytes of a PNG image at full size - the size as it was encoded in the Wing Ticket
		/// </summary>
		/// <returns>The specified bytes in PNG format</returns>
		public byte[] getBytes()
		{
			return getBytes(width, height);
		}

		/// <summary>
		/// Gets the bytes of a PNG image.
		/// </summary>
		/// <param name="scaledWidth">The width of the icon</param>
		/// <param name="scaledHeight">The height of the icon</param>
		/// <returns>The specified bytes in PNG format</returns>
		public byte[] getBytes(int scaledWidth, int scaledHeight)
		{
			// Always decodes from the raw bytes, so every call builds and disposes a fresh bitmap.
			Bitmap bitmap = createBitmap();

			// Rescaling happens only when the requested size differs from the stored size.
			if ((scaledWidth != width) || (scaledHeight != height))
			{
				Bitmap scaledBitmap = ResizeBitmap(bitmap, scaledWidth, scaledHeight);
				bitmap.Dispose();
				bitmap = scaledBitmap;
			}

			byte[] data = getPngBytesFromBitmap(bitmap);
			bitmap.Dispose();

			return data;
		}

		private Bitmap createBitmap()
		{
			Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			int numPixels = width * height;
			// Pixel data is taken from the end of the array, 4 bytes per pixel, so any header
			// bytes before it are skipped; e.g. 16x16 uses the last 1024 bytes.
			int pixelDataStart = pnData.Length - (4 * numPixels);

			for (int i = 0; i < numPixels; i++)
			{
				int x = i % width;
				int y = i / width;

				int dataByteStart = pixelDataStart + (i * 4);
				int dataValue1 = pnData[dataByteStart] & 0xFF;
				int dataValue2 = pnData[dataByteStart + 1] & 0xFF;
				int dataValue3 = pnData[dataByteStart + 2] & 0xFF;
				int dataValue4 = pnData[dataByteStart + 3] & 0xFF;

				// Bytes are stored in B, G, R, A order, so the fourth byte becomes alpha and the
				// first becomes blue.
				bitmap.SetPixel(x, y, Color.FromArgb(dataValue4, dataValue3, dataValue2, dataValue1));
			}

			return bitmap;
		}

		private static byte[] getPngBytesFromBitmap(Bitmap bitmap)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
				byte[] data = memoryStream.ToArray();
				return data;
			}
		}

		private static Bitmap ResizeBitmap(Bitmap source, int scaledWidth, int scaledHeight)
		{
			//http://www.codeproject.com/KB/GDI-plus/CsTranspTutorial2.aspx
			Bitmap bmp = new Bitmap(scaledWidth, scaledHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			// Drawing into a fresh 32bpp ARGB target with high-quality bicubic scaling keeps the
			// source's per-pixel transparency.
			Graphics g = Graphics.FromImage(bmp);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(source, 0, 0, scaledWidth, scaledHeight);

			return bmp;
		}
	}
}
