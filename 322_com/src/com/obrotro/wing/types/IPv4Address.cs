using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// A dotted-quad IPv4 address ("192.168.0.1").
  /// </summary>
  public class IPv4Address
  {
    /// <summary>
    /// Throws ArgumentException when the text is not four numbers from 0 to 255.
    /// </summary>
    public IPv4Address(string address)
    {
      uint value;
      if (!TryParse(address, out value))
      {
        throw new ArgumentException("Not an IPv4 address: " + address);
      }
      this.Value = value;
      this.text = address.Trim();
    }

    private readonly string text;

    /// <summary>The address as a 32-bit number, first part highest.</summary>
    public uint Value { get; private set; }

    public override string ToString()
    {
      return this.text;
    }

    internal static bool TryParse(string address, out uint value)
    {
      value = 0;
      if (address == null)
      {
        return false;
      }
      var parts = address.Trim().Split('.');
      if (parts.Length != 4)
      {
        return false;
      }
      foreach (var part in parts)
      {
        byte b;
        if (part.Length == 0 || !byte.TryParse(part, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out b))
        {
          return false;
        }
        value = (value << 8) | b;
      }
      return true;
    }
  }
}
