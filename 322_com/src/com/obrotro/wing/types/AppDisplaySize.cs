using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Abstract app display size.
  /// </summary>
  public abstract class AppDisplaySize
  {
    /// <summary> Constant indicating a percentage </summary>
    public static readonly String PERCENT = "percent";
    /// <summary> Constant indicating pixel dimensions </summary>
    public static readonly String PIXELS = "pixels";
    /// <summary> Constant indicating full screen mode </summary>
    public static readonly String FULLSCREEN = "fullscreen";
    /// <summary> Constant indicating seamless mode </summary>
    public static readonly String SEAMLESS = "seamless";

    /// <summary>
    /// Calculates the actual area size based on the given 
    /// pixel-based screen width.
    /// </summary>
    /// <param name="screenWidth">the pixel-based screen width</param>
    /// <returns> the actual width in pixels</returns>
    public abstract long calcPixelWidth(long screenWidth);

    /// <summary>
    /// Calculates the actual area size based on the given 
    /// pixel-based screen height.
    /// </summary>
    /// <param name="screenHeight">the pixel-based screen height</param>
    /// <returns> the actual height in pixels</returns>
    public abstract long calcPixelHeight(long screenHeight);

    /// <summary>
    /// Returns an instance encoding an area based in given pixel dimensions.
    /// </summary>
    /// <param name="width">the pixel width; must be > 0</param>
    /// <param name="height">the pixel height; must be > 0</param>
    public static AppDisplaySize fromPixels(long width, long height)
    {
      // fromString only calls this with both values positive. Direct callers must ensure that
      // themselves.
      return new PixelsImpl(width, height);
    }

    /// <summary>
    /// Returns an instance encoding an area based on the given percentage.
    /// </summary>
    /// <param name="percentage">the percentage; must be > 0 and &lt;= 100</param>
    public static AppDisplaySize fromPercentage(int percentage)
    {
      // PercentageImpl throws ArgumentException below 1. The upper bound of 100 is checked only by
      // fromString.
      return new PercentageImpl(percentage);
    }

    /// <summary>
    /// Returns the instance enconding full screen mode.
    /// </summary>
    public static AppDisplaySize fromFullScreen()
    {
      // Each call returns a new instance, so compare sizes with Equals rather than ==.
      return new FullScreenImpl();
    }
    /// <summary>
    /// Returns the instance enconding seamless mode.
    /// </summary>
    public static AppDisplaySize fromSeamless()
    {
      return new SeamlessImpl();
    }

    /// <summary>
    /// Returns whether the instance is seamless.
    /// </summary>
    public virtual bool isSeamless()
    {
      return false;
    }

    /// <summary>
    /// Returns whether the instance is encoded in pixel-based
    /// dimensions.
    /// </summary>
    public virtual bool isPixels()
    {
      return false;
    }

    /// <summary>
    /// Returns the width in pixels, if encoded in that way; 
    /// 0 otherwise
    /// </summary>
    public virtual long getWidth()
    {
      // Only PixelsImpl overrides the getters below. Every other form returns 0, and
      // non-percentage forms return 0 from getPercentage.
      return 0;
    }

    /// <summary>
    /// Returns the height in pixels, if encoded in that way; 
    /// 0 otherwise
    /// </summary>
    public virtual long getHeight()
    {
      return 0;
    }

    /// <summary>
    /// Returns whether the instance is encoded in a 
    /// percentage-based manner.
    /// </summary>
    public virtual bool isPercentage()
    {
      return false;
    }

    /// <summary>
    /// Returns the percentage, if encoded in that way; 
    /// 0 otherwise
    /// </summary>
    public virtual int getPercentage()
    {
      return 0;
    }

    /// <summary>
    /// Returns whether the instance is in full screen mode.
    /// </summary>
    public virtual bool isFullScreen()
    {
      return false;
    }

    /// <summary>
    /// Converts the String value into an area or returns null 
    /// if unable to.
    /// </summary>
    /// <param name="str">the value; may not be null</param>
    public static AppDisplaySize fromString(String str)
    {
      // Accepts "fullscreen" or "seamless", "N%" with N from 1 to 100, or "WxH" with both sides
      // positive, e.g. "1024x768". Anything else gives null.
      if (str == null)
      {
        return null;
      }
      try
      {
        if (Strings.EqualsIgnoreCase(FULLSCREEN, str))
        {
          return fromFullScreen();
        }
        else if (Strings.EqualsIgnoreCase(SEAMLESS, str))
        {
          return fromSeamless();
        }
        // "150%" and "0%" fail the range check and give null.
        if (str.EndsWith("%"))
        {
          int pct = int.Parse(str.Substring(0, str.Length - 1));
          if (pct > 0 && pct <= 100)
          {
            return fromPercentage(pct);
          }
        }
        else
        {
          // Lowercasing is used only to find the separator. The numbers come from the original
          // string, so "800X600" parses. Only the first x splits, so "1x2x3" fails to parse.
          int xpos = str.ToLower().IndexOf("x");
          // Both sides must be non-empty, so "x600" and "800x" give null.
          if (xpos > 0 && xpos < str.Length - 1)
          {
            // long.Parse accepts surrounding whitespace and a sign, so " 800x600" parses and
            // "-800x600" is then rejected by the positive check.
            long width = long.Parse(str.Substring(0, xpos));
            long height = long.Parse(str.Substring(xpos + 1));
            if (width > 0 && height > 0)
            {
              return fromPixels(width, height);
            }
          }
        }
      }
      catch (FormatException) { }
      catch (OverflowException) { }
      catch (ArgumentNullException) { }

      // The catches above turn FormatException and OverflowException into this null as well.
      return null;
    }

    /// <summary>
    /// Fixed pixel dimensions. Equality compares both width and height.
    /// </summary>
    private sealed class PixelsImpl : AppDisplaySize
    {
      private readonly long width;
      private readonly long height;

      public PixelsImpl(long width, long height)
      {
        this.width = width;
        this.height = height;
      }

      public override bool isPixels()
      {
        return true;
      }

      public override long getWidth()
      {
        return this.width;
      }

      public override long getHeight()
      {
        return this.height;
      }

      /// <summary>
      /// The screen size is ignored because a pixel size is absolute.
      /// </summary>
      public override long calcPixelWidth(long screenWidth)
      {
        return this.width;
      }

      public override long calcPixelHeight(long screenHeight)
      {
        return this.height;
      }

      /// <summary>
      /// The output parses back through fromString, e.g. "800x600". The same holds for "50%" from
      /// PercentageImpl.
      /// </summary>
      public override String ToString()
      {
        return this.width + "x" + this.height;
      }

      public override bool Equals(Object o)
      {
        PixelsImpl p = o as PixelsImpl;
        if (p == null)
        {
          return false;
        }
        return this.width == p.width && this.height == p.height;
      }

      public override int GetHashCode()
      {
        return (int)((this.width >> 16 ^ this.width) | (this.height >> 16 ^ this.height));
      }
    }

    /// <summary>
    /// A share of the screen area, from 1 upward. fromString allows at most 100, which means the
    /// whole screen.
    /// </summary>
    private sealed class PercentageImpl : AppDisplaySize
    {
      private readonly int percentage;

      public PercentageImpl(int percentage)
      {
        if (percentage < 1)
        {
          throw new ArgumentException("percentage cannot be negative");
        }

        this.percentage = percentage;
      }

      public override bool isPercentage()
      {
        return true;
      }

      public override int getPercentage()
      {
        return this.percentage;
      }

      /// <summary>
      /// The percentage applies to area, so each side scales by its square root. 25% of 1920x1080
      /// gives 960x540; 50% gives 1358x764.
      /// </summary>
      public override long calcPixelWidth(long screenWidth)
      {
        double scale = Math.Sqrt(0.01 * this.percentage);
        return (long)Math.Round(scale * screenWidth);
      }

      public override long calcPixelHeight(long screenHeight)
      {
        double scale = Math.Sqrt(0.01 * this.percentage);
        return (long)Math.Round(scale * screenHeight);
      }

      public override String ToString()
      {
        return this.percentage + "%";
      }

      public override bool Equals(Object o)
      {
        PercentageImpl p = o as PercentageImpl;
        bool t = p != null && this.percentage == p.percentage;
        return t;
      }

      public override int GetHashCode()
      {
        return this.percentage;
      }
    }

    private sealed class FullScreenImpl : AppDisplaySize
    {
      public override bool isFullScreen()
      {
        return true;
      }

      /// <summary>
      /// Full screen and seamless both take the whole screen size.
      /// </summary>
      public override long calcPixelWidth(long screenWidth)
      {
        return screenWidth;
      }

      public override long calcPixelHeight(long screenHeight)
      {
        return screenHeight;
      }

      public override String ToString()
      {
        return FULLSCREEN;
      }

      /// <summary>
      /// All instances are equal to each other, so GetHashCode returns one fixed value.
      /// SeamlessImpl does the same.
      /// </summary>
      public override bool Equals(Object o)
      {
        return o is FullScreenImpl;
      }

      public override int GetHashCode()
      {
        return 0x3F452A41;
      }
    }

    private sealed class SeamlessImpl : AppDisplaySize
    {
      public override bool isSeamless()
      {
        return true;
      }

      public override long calcPixelWidth(long screenWidth)
      {
        return screenWidth;
      }

      public override long calcPixelHeight(long screenHeight)
      {
        return screenHeight;
      }

      public override String ToString()
      {
        return SEAMLESS;
      }

      public override bool Equals(Object o)
      {
        return o is SeamlessImpl;
      }

      public override int GetHashCode()
      {
        return 0x34C72C49;
      }
    }
  }
}
