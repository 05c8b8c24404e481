using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Enumerates settings for allowable audio quality.
  /// </summary>
  public sealed class AudioQuality
  {
    /// <summary> Setting to indicate that high-quality audio is allowed </summary>
    public static readonly AudioQuality HIGH = new AudioQuality("AudioHigh");
    /// <summary> Setting to indicate that medium-quality audio is allowed </summary>
    public static readonly AudioQuality MEDIUM = new AudioQuality("AudioMedium");
    /// <summary> Setting to indicate that low-quality audio is allowed </summary>
    public static readonly AudioQuality LOW = new AudioQuality("AudioLow");
    /// <summary> Setting to indicate that no audio is allowed </summary>
    public static readonly AudioQuality OFF = new AudioQuality("AudioOff");

    private readonly string name;

    /// <summary>
    /// The constructor is private, so the four constants are the only instances.
    /// </summary>
    private AudioQuality(string name)
    {
      this.name = name;
    }

    /// <summary>
    /// Returns the quality level's name.
    /// </summary>
    public override string ToString()
    {
      return this.name;
    }

    /// <summary>
    /// Converts the specified String value to an audio quality.
    /// </summary>
    /// <param name="str">the String value; may not be null</param>
    /// <returns> an audio quality or null if unrecognized</returns>
    public static AudioQuality fromString(String str)
    {
      // Names carry the "Audio" prefix, so "AudioHigh" matches but "High" gives null.
      AudioQuality quality = null;
      if (Strings.EqualsIgnoreCase(HIGH.ToString(), str))
      {
        quality = HIGH;
      }
      else if (Strings.EqualsIgnoreCase(MEDIUM.ToString(), str))
      {
        quality = MEDIUM;
      }
      else if (Strings.EqualsIgnoreCase(LOW.ToString(), str))
      {
        quality = LOW;
      }
      else if (Strings.EqualsIgnoreCase(OFF.ToString(), str))
      {
        quality = OFF;
      }
      return quality;
    }

    /// <summary>
    /// Converts instance of AudioQuality into a String that can be passed in a session key at the time of launch
    /// </summary>
    public String convertToSessionKey()
    {
      // Starts from the off key, so OFF and any unmatched instance map to
      // VALUE_SESSION_KEY_AUDIO_OFF.
      String audioResult = ICAConstants.VALUE_SESSION_KEY_AUDIO_OFF;
      if (this.Equals(AudioQuality.HIGH))
      {
        audioResult = ICAConstants.VALUE_SESSION_KEY_AUDIO_HIGH;
      }
      else if (this.Equals(AudioQuality.MEDIUM))
      {
        audioResult = ICAConstants.VALUE_SESSION_KEY_AUDIO_MEDIUM;
      }
      else if (this.Equals(AudioQuality.LOW))
      {
        audioResult = ICAConstants.VALUE_SESSION_KEY_AUDIO_LOW;
      }
      return audioResult;
    }
    
    /// <summary>
    /// Converts instance of AudioQuality into a string that can be passed in a TWI response
    /// </summary>
    public String toICAString()
    {
      // OFF gives null because there is no ICA quality value for it.
      String audioResult = null;
      if (this.name.Equals(HIGH.name))
      {
        audioResult = ICAConstants.VALUE_AUDIO_HIGH_QUALITY;
      }
      else if (this.name.Equals(MEDIUM.name))
      {
        audioResult = ICAConstants.VALUE_AUDIO_MEDIUM_QUALITY;
      }
      else if (this.name == LOW.name)
      {
        audioResult = ICAConstants.VALUE_AUDIO_LOW_QUALITY;
      }
      return audioResult;
    }

    /// <summary>
    /// Returns the AudioQuality that corresponds to the given ICA string.
    /// </summary>
    public static AudioQuality fromICAString(String str)
    {
      // Anything other than the three quality values gives null. OFF is never returned.
      AudioQuality result = null;
      if (Strings.EqualsIgnoreCase(ICAConstants.VALUE_AUDIO_HIGH_QUALITY, str))
      {
        result = AudioQuality.HIGH;
      }
      else if (Strings.EqualsIgnoreCase(ICAConstants.VALUE_AUDIO_MEDIUM_QUALITY, str))
      {
        result = AudioQuality.MEDIUM;
      }
      else if (Strings.EqualsIgnoreCase(ICAConstants.VALUE_AUDIO_LOW_QUALITY, str))
      {
        result = AudioQuality.LOW;
      }
      return result;
    }

    public override int GetHashCode()
    {
      // Hashes only the name, matching Equals.
      int result = 47 * this.name.GetHashCode();
      return result;
    }

    public override Boolean Equals(Object o)
    {
      AudioQuality q = o as AudioQuality;
      if (q == null)
      {
        return false;
      }
      // Compares names. With the constructor private, this agrees with reference equality.
      return this.name == q.ToString();
    }
  }
}
