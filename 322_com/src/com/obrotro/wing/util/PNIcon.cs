using System;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// A representation of a Windows icon
	/// </summary>
	public class PNIcon
	{
		private static readonly uint ALPHA_MASK = (uint)0xFF000000u;
		private static readonly uint RED_MASK   = (uint)0x00FF0000u;
		private static readonly uint GREEN_MASK = (uint)0x0000FF00u;
		private static readonly uint BLUE_MASK  = (uint)0x000000FFu;
		
		/// <summary>
		/// Simple palette - from PS 4.5, slightly deprecated
		/// </summary>
		public static readonly uint[] PALETTE =
		{
			ALPHA_MASK, //Black
			ALPHA_MASK | 0x800000, //Desaturated Red
			ALPHA_MASK | 0x008000, //Desaturated Green
			ALPHA_MASK | 0x808000, //Desaturated Yellow
			ALPHA_MASK | 0x000080, //Desaturated Blue
			ALPHA_MASK | 0x800080, //Desaturated Magenta
			ALPHA_MASK | 0x008080, //Desaturated Cyan
			ALPHA_MASK | 0x808080, //Dark grey
			ALPHA_MASK | 0xC0C0C0, //Light grey
			ALPHA_MASK | 0xFF0000, //Red
			ALPHA_MASK | 0x00FF00, //Green
			ALPHA_MASK | 0xFFFF00, //Yellow
			ALPHA_MASK | 0x0000FF, //Blue
			ALPHA_MASK | 0xFF00FF, //Magenta
			ALPHA_MASK | 0x00FFFF, //Cyan
			ALPHA_MASK | 0xFFFFFF, //White
		};

		/// <summary>
		/// An entry stays 0 until a pixel uses that index, which is how free slots are found later.
		/// </summary>
		private uint[] palette; // colors as packed RGBA, with the A packed but ignored - due to how GIF palettes are encoded
		private byte[] image; // a palette-array of pixel color indices
		private int width, height; // dimentions of icon
		private int transparentColor; // the index of transparent/unused color in palette

		/// <summary>
		/// Create an icon from the input data
		/// </summary>
		/// <param name="data">Icon data, with 2-bitmaps followed by 16 16-bit colours</param>
		public PNIcon(byte[] data)
		{
			width = 32; // PS resources use 32x32 icons
			height = 32;

			int pixels = width * height;
			// Size of the 1-bit AND mask: 1024 pixels / 8 = 128 bytes, after which the 4-bit pixel
			// data starts.
			int andBytes = (pixels + 7) >> 3;

			this.image = new byte[pixels];
			this.palette = new uint[16];

			for (int ii = 0; ii < pixels; ++ii)
			{
				// Normal registry pnIcon is 1bit AND-mask then 4 bit pixelmap
				// Locate the AND mask value for this pixel
				int bitIndex = ii >> 3;
				// Mask bits are read most significant first, so pixel 0 is bit 7 of byte 0.
				int bitMask = 1 << (7 - (ii & 7));
				if ((data[bitIndex] & bitMask) != 0)
				{
					// Transparent
					image[ii] = 0xFF; // Set to unused/transparent color
				}
				else
				{
					// Get the 4 bit pixel value
					int bytePos = andBytes + (ii >> 1);
					int nibblePos = data[bytePos];
					// Two pixels per byte: even pixels take the high nibble, odd pixels the low
					// nibble.
					int pix = (((ii & 1) == 0) ? nibblePos >> 4 : nibblePos) & 0xF;
					image[ii] = (byte)pix;
					// Only colours actually used are filled in, leaving unused slots free for the
					// transparent index.
					palette[pix] = PALETTE[pix];
				}
			}

			// Check which palette entries are free
			int freeSlotIndex = 0;
			while ((freeSlotIndex < 16) && (palette[freeSlotIndex] != 0)) freeSlotIndex++;

			// If all 16 slots are used this becomes 16, one past the palette, and transparent
			// pixels get index 16.
			transparentColor = freeSlotIndex;

			// Replace any transparent pixels with 'freeSlot'
			// Could drop the ALPHA here if don't need it - but keep it
			for (int ii = 0; ii < pixels; ii++)
			{
				if ((int)image[ii] == 0xFF)
					image[ii] = (byte)freeSlotIndex;
			}
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="src">The icon to copy</param>
		public PNIcon(PNIcon src)
		{
			width = src.width;
			height = src.height;
			transparentColor = src.transparentColor;
			// Arrays are shared, not copied; scaleDown replaces them with new arrays rather than
			// editing in place, so the source icon is untouched.
			image = src.image;
			palette = src.palette;
		}

		/// <summary>
		/// Creates a scaled down image if neccesary
		/// </summary>
		/// <returns>A new or old PNIcon</returns>
		public PNIcon smallIcon()
		{
			// Only a 32x32 icon is scaled; anything else is returned as is.
			if (width == 32)
			{
				PNIcon ret = new PNIcon(this);
				ret.scaleDown();
				return ret;
			}
			return this;
		}

		/// <summary>
		/// Creates a gif image
		/// </summary>
		/// <returns>A GifImage</returns>
		public GifImage toGif()
		{
			return new GifImage(width, image, palette, transparentColor);
		}

		/// <summary>
		/// Scales a pnIcon down safely from 32x32 to 16x16
		/// </summary>
		private void scaleDown()
		{
			if (width != 32 || height != 32)
			{
				throw new InvalidOperationException("Can only scale down 32x32 image");
			}

			uint[] dest    = new uint[256]; // New palette
			// Index 0 is reserved for transparency, so new colours start at 1 and each opaque 2x2
			// block gets its own palette entry.
			int paletteIndex    = 1; // Number of colours in the new palette - roughly equivelant to the number of rectangles in the old icon.
			byte[] newImage = new byte[256]; // New 'indexed' image data

			// Lets start the image at the top left
			for (int y = 0; y < 16; y++)
			{
				for (int x = 0; x < 16; x++)
				{
					uint transpc = 0;// Transparent colors in each image
					uint redSum = 0; // Summed color values
					uint greenSum = 0; // -
					uint blueSum = 0; // -

					for (int srcY = y * 2; srcY < (y + 1) * 2; srcY++)
					{
						for (int srcX = x * 2; srcX < (x + 1) * 2; srcX++)
						{
							int pixel = image[srcY * 32 + srcX];
							if (pixel == transparentColor)
							{
								transpc++;
							}
							else
							{
								uint color = palette[pixel];
								redSum += (color & RED_MASK) >> 16;
								greenSum += (color & GREEN_MASK) >> 8;
								blueSum += color & BLUE_MASK;
							}
						}
					}

					// If we have > 2 transparent pixels make the new one transparent
					if (transpc > 2)
					{
						newImage[x + y * 16] = (byte)0; // transparent
					}
					else // If we have <= 2 transparent pixels create a new color
					{
						redSum /= (4 - transpc);
						greenSum /= (4 - transpc);
						blueSum /= (4 - transpc);

						if (paletteIndex < 256)
						{
							newImage[x + y * 16] = (byte)paletteIndex;
							dest[paletteIndex] = ((redSum << 16) & RED_MASK) | ((greenSum << 8) & GREEN_MASK) 
								| (blueSum & BLUE_MASK) | ALPHA_MASK;
						}
						else
						{
							// If we have more than 255 colors just use the last one.
							newImage[255] = (byte)(paletteIndex - 1);
						}

						paletteIndex++;
					} // Create a new color
				} // For X
			} // For Y

			this.image = newImage;
			this.palette = dest;
			// The scaled image always uses palette index 0 as its transparent colour.
			this.transparentColor = 0;
			this.width = 16;
			this.height = 16;
		}
	}
}
