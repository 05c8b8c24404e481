using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Enumerates possible bandwidth profiles for UPM.
  /// </summary>
  public sealed class BandwidthProfile
  {
    /// <summary>Profile indicating High bandwidth </summary>
    public static readonly BandwidthProfile HIGH = new BandwidthProfile("High");
    /// <summary>Profile indicating MedHigh bandwidth </summary>
    public static readonly BandwidthProfile MEDIUM_HIGH = new BandwidthProfile("MedHigh");
    /// <summary>Profile indicating Med bandwidth </summary>
    public static readonly BandwidthProfile MEDIUM= new BandwidthProfile("Med");
    /// <summary>Profile indicating Low bandwidth </summary>
    public static readonly BandwidthProfile LOW = 
            new BandwidthProfile("Low");

    private String name;

    /// <summary>
    /// The constructor is private, so the four constants are the only instances.
    /// </summary>
    private BandwidthProfile(String name)
    {
      this.name = name;
    }

    /// <summary>
    /// Returns the profile's name.
    /// </summary>
    public override String ToString()
    {
      return this.name;
    }

    /// <summary>
    /// Converts the specified String value to an bandwidth profile.
    /// </summary>
    /// <param name="str">the String value; may not be null</param>
    /// <returns> an protocol or null if unrecognized</returns>
    public static BandwidthProfile fromString(String str)
    {
      // Exact, case-sensitive match on "High", "MedHigh", "Med" or "Low". Null or any other text
      // gives null. == and Equals both compare string content here.
      BandwidthProfile res = null;
      if (str == HIGH.ToString())
      {
        res = HIGH;
      }
      else if (MEDIUM_HIGH.ToString().Equals(str))
      {
        res = MEDIUM_HIGH;
      }
      else if (MEDIUM.ToString().Equals(str))
      {
        res = MEDIUM;
      }
      else if (LOW.ToString().Equals(str))
      {
        res = LOW;
      }
      return res;
    }
  }
}
