using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace com.obrotro.wing
{
  /// <summary>
  /// Represents an RAD file as described in the "Obrotro Visual Appliance interface" chapter
  /// of the RalveVan WI SDK documentation.
  /// </summary>
  public sealed class RADFile
  {
    public static readonly String VALNAME_BROWSER_NAME = "BrowserName";
    public static readonly String VALNAME_FRIENDLY_NAME = "FriendlyName";
    public static readonly String VALNAME_COMMAND_LINE = "CommandLine";
    public static readonly String VALNAME_EXTRA_CMD_LINE = "ExtraCmdLine";
    public static readonly String VALNAME_RUN_SAFER_LEVEL = "RunSaferLevel";
    public static readonly String VALNAME_FARM_ID = "FarmID";
    public static readonly String VALNAME_ROUTING = "Routing";
    public static readonly String VALNAME_INITIAL_APP = "InitialApp";
    public static readonly String VALNAME_LAUNCH_TICKET = "LaunchTicket";
    public static readonly String VALNAME_PACKAGE_LOCATION = "PackageLocation";
    public static readonly String VALNAME_SESSION_URL = "SessionURL";
    public static readonly String VALNAME_USER_NAME = "UserName";
    public static readonly String VALNAME_DOMAIN = "Domain";
    public static readonly String VALNAME_DOMAIN_TYPE = "DomainType";
    public static readonly String VALNAME_LICENSE_TYPE = "LicenseType";
    public static readonly String VALNAME_REMOVE_RAD_FILE = "RemoveRadFile";

    public static readonly String VALUE_YES = "yes";
    public static readonly String VALUE_NO = "no";

    /// <summary>
    /// Keys use the default ordinal, case-sensitive comparer, so "FarmID" and "farmid" are separate
    /// entries.
    /// </summary>
    private Dictionary<String, String> values = new Dictionary<string, string>();

    /// <summary>
    /// Returns the given value, or null.
    /// </summary>
    public String getValue(String name)
    {
      // A missing name returns null, but a null name throws ArgumentNullException from the
      // dictionary.
      String value;
      this.values.TryGetValue(name, out value);
      return value;
    }

    /// <summary>
    /// Sets the given value.
    /// </summary>
    /// <param name="name">the name; must be non-null, non-zero length, and free of newlines, square brackets or equals signs</param>
    /// <param name="value">the value; must be non-null and free of newlines and nulls</param>
    public void setValue(String name, String value)
    {
      // A null value is stored as an empty string and written as "Name=", so it is not rejected.
      value = value != null ? value : "";
      // Validation runs before the store, so a bad name or value leaves any existing entry
      // unchanged.
      this.validateValueName(name);
      this.validateValue(value);
      this.values[name] = value;
    }

    /// <summary>
    /// Removes the given value.
    /// </summary>
    public void removeValue(String name)
    {
      // An invalid name throws even though it could never have been stored. Removing an absent
      // valid name does nothing.
      this.validateValueName(name);
      this.values.Remove(name);
    }

    /// <summary>
    /// Returns its representation as the text of an RAD file.
    /// </summary>
    public override String ToString()
    {
      // Entries are sorted by name so the text does not depend on insertion order. Domain=X and
      // FarmID=1 give "[RADE]\r\nDomain=X\r\nFarmID=1\r\n".
      StringBuilder buff = new StringBuilder("[RADE]\r\n");
      foreach (KeyValuePair<String, String> val in this.values.OrderBy(param => param.Key))
      {
        buff.Append(val.Key);
        buff.Append("=");
        buff.Append(val.Value);
        buff.Append("\r\n");
      }
      return buff.ToString();
    }

    /// <summary>
    /// Returns its representation - supplied ICAFILE appended with RAD file details - as the text of an ICA file.
    /// </summary>
    public String ToString(ICAFile icaFile)
    {
      // A null ICA file yields only the RAD section. Otherwise the RAD text is appended directly
      // after the ICA text with no separator.
      String icaForRadString = icaFile == null ? "" : icaFile.ToString();
      String radFileString = this.ToString();
      return icaForRadString + radFileString;
    }

    /// <summary>
    /// These rules keep each entry on one parseable line. A newline would start a new line,
    /// brackets would read as a section header, and '=' would move the split between name and
    /// value.
    /// </summary>
    private void validateValueName(String name)
    {
      if (name == null)
      {
        throw new ArgumentException("Value names must be non-null");
      }
      if (name.Length == 0)
      {
        throw new ArgumentException("Value names must be non-empty");
      }
      if (this.containsNewline(name))
      {
        throw new ArgumentException("Value names must not contain newline characters");
      }
      if (name.IndexOf('[') >= 0 || name.IndexOf(']') >= 0)
      {
        throw new ArgumentException("Value names must not contain [ or ] characters");
      }
      if (name.IndexOf('=') >= 0)
      {
        throw new ArgumentException("Value names must not contain the = character");
      }
      if (name.IndexOf('\0') >= 0)
      {
        throw new ArgumentException("Value names must not contain null characters");
      }
    }

    private void validateValue(String value)
    {
      if (value == null)
      {
        throw new ArgumentException("Values must be non-null");
      }
      if (this.containsNewline(value))
      {
        throw new ArgumentException("Values must not contain newline characters");
      }
      if (value.IndexOf('\0') >= 0)
      {
        throw new ArgumentException("Values must not contain null characters");
      }
    }

    /// <summary>
    /// CR and LF are checked separately, so a lone '\r' is rejected as well.
    /// </summary>
    private bool containsNewline(String value)
    {
      return value != null && (value.IndexOf('\r') >= 0 || value.IndexOf('\n') >= 0);
    }
  }
}
