using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// A palette image (one palette index a pixel, rows of the given width) written out as GIF;
	/// the transparent index, when it is inside the palette, is written transparent.
	/// </summary>
	public class GifImage
	{
		private readonly int width;
		private readonly byte[] image;
		private readonly uint[] palette;
		private readonly int transparentColor;

		public GifImage(int width, byte[] image, uint[] palette, int transparentColor)
		{
			this.width = width;
			this.image = image;
			this.palette = palette;
			this.transparentColor = transparentColor;
		}

		public byte[] getBytes()
		{
			int height = image.Length / width;
			using (var bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed))
			{
				ColorPalette colors = bitmap.Palette;
				for (int i = 0; i < colors.Entries.Length; i++)
				{
					uint argb = i < palette.Length ? palette[i] : 0;
					colors.Entries[i] = i == transparentColor ? Color.FromArgb(0, Color.FromArgb((int)argb)) : Color.FromArgb(255, Color.FromArgb((int)argb));
				}
				bitmap.Palette = colors;

				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
				for (int row = 0; row < height; row++)
				{
					Marshal.Copy(image, row * width, data.Scan0 + row * data.Stride, width);
				}
				bitmap.UnlockBits(data);

				using (var stream = new MemoryStream())
				{
					bitmap.Save(stream, ImageFormat.Gif);
					return stream.ToArray();
				}
			}
		}
	}
}
