namespace com.obrotro.wing.types
{
  /// <summary>
  /// One image of a multi-image icon: its size, colour depth and format.
  /// </summary>
  public class IconType
  {
    public IconType(int size, int colorDepth, string format)
    {
      this.Size = size;
      this.ColorDepth = colorDepth;
      this.Format = format;
    }

    public int Size { get; private set; }

    public int ColorDepth { get; private set; }

    public string Format { get; private set; }
  }
}
