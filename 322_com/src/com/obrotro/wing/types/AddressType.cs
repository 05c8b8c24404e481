using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Enumerates network address forms.
  /// </summary>
  public sealed class AddressType
  {
    /// <summary>Address type indicating DNS name </summary>
    public static readonly AddressType DNS = new AddressType("DNS");
    /// <summary>Address type indicationg IPv4 address </summary>
    public static readonly AddressType IPv4 = new AddressType("IPv4");
    /// <summary>Address type indicating IPv6 address </summary>
    public static readonly AddressType IPv6 = new AddressType("IPv6");

    private readonly String type;

    private AddressType(String type)
    {
      this.type = type;
    }

    /// <summary>
    /// Returns the String representation.
    /// </summary>
    public override String ToString()
    {
      return this.type;
    }

    /// <summary>
    /// Converts the specified String value to an address type.
    /// </summary>
    /// <param name="str">the String value; may not be null</param>
    /// <returns> a type or null if unrecognized</returns>
    public static AddressType fromString(String str)
    {
      // Exact, case-sensitive match, so "ipv4" gives null. A null str also gives null, because
      // Equals(null) is false.
      AddressType type = null;
      if (AddressType.DNS.ToString().Equals(str))
      {
        type = AddressType.DNS;
      }
      else if (AddressType.IPv4.ToString().Equals(str))
      {
        type = AddressType.IPv4;
      }
      else if (AddressType.IPv6.ToString().Equals(str))
      {
        type = AddressType.IPv6;
      }
      return type;
    }

    /// <summary>
    /// Tries to determine the address type of the given String value.
    /// </summary>
    /// <param name="str">the String value</param>
    /// <returns>the type, the null if can't be determined</returns>
    public static AddressType detect(String str)
    {
      // Classifies by which character classes appear, without parsing. An empty string has no
      // flags set and comes out as DNS.
      if (str == null)
      {
        return null;
      }

      bool hasColon = false;
      bool hasDigit = false;
      bool hasHex = false;
      bool hasDot = false;
      bool hasOthers = false;

      foreach (char c in str)
      {
        switch (c)
        {
          case ':':
          // '%' counts with ':', so a zone suffix as in "fe80::1%3" still reads as IPv6.
          case '%':
            hasColon = true;
            break;
          case '.':
            hasDot = true;
            break;
          default:
            if (char.IsDigit(c))
            {
              hasDigit = true;
            }
            else if ('A' <= c && c <= 'F' ||
                     'a' <= c && c <= 'f')
            {
              hasHex = true;
            }
            else
            {
              hasOthers = true;
            }
            break;
        }
      }

      bool hasHD = hasHex || hasDigit;
      if (hasColon && hasHD && !hasOthers)
      {
        return AddressType.IPv6;
      }
      else if (hasDot && hasDigit && !(hasHex || hasOthers))
      {
        // Any hex letter rules out IPv4, so "1.2.3.a" and "cafe.de" fall through to DNS.
        return AddressType.IPv4;
      }
      else if (!hasColon)
      {
        return AddressType.DNS;
      }

      // Reached only for strings with a colon that fail the IPv6 test, such as "host:80" or ":".
      return null;
    }

    /// <summary>
    /// Returns a copy of the current instance.
    /// </summary>
    public AddressType Copy()
    {
      return new AddressType(this.type);
    }
  }
}
