using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing
{
  ///<summary>
  ///   A structured interface for a launch override used to specify AAC and other platform launch options before launching an application or desktop
  ///</summary>
  public class LaunchOverride : AppLaunchInfo
  {
    /// <summary>
    /// These defaults go straight into parameters and skip setParameter, so they are not marked as
    /// assigned and an explicit set afterwards still takes effect.
    /// </summary>
    public LaunchOverride()
    {
      this.parameters[key_TWIDisableSessionSharing] = false;
      this.parameters[key_enableSessionSharing] = true;
    }

    /// <summary>
    /// The first assignment of a key wins and later ones are dropped without notice. The key is
    /// marked as assigned even when the value is null.
    /// </summary>
    protected internal override void setParameter(string key, object value)
    {
      // If this parameter has already been assigned in the launch override, this
      // means the settings in the launch over should not override the setting.
      if (!this.alreadyAssigned.Contains(key))
      {
        base.setParameter(key, value);
        this.alreadyAssigned.Add(key);
      }
      return;
    }

    /// <summary>
    /// Every parameter is copied, including the constructor defaults, through the new object's own
    /// setParameter.
    /// </summary>
    public AppLaunchInfo convertToAppLaunchInfo()
    {
      AppLaunchInfo info = new AppLaunchInfo();
      foreach (KeyValuePair<string, object> val in this.parameters)
      {
        info.setParameter(val.Key, val.Value);
      }

      return info;
    }

    /// <summary>
    /// Only keys the other override set explicitly, and only non-null values, are merged. Keys
    /// already assigned here keep their value because setParameter ignores them.
    /// </summary>
    public void UpdateWith(LaunchOverride additionalLaunchOverride)
    {
      if (additionalLaunchOverride == null)
        return;

      foreach (string key in additionalLaunchOverride.alreadyAssigned)
      {
        object value = additionalLaunchOverride.getParameter(key);
        if (value != null)
        {
          this.setParameter(key, value);
        }
      }

      return;
    }

    public bool? TWIDisableSessionSharing
    {
      get
      {
        return (bool?)(this.getParameter(key_TWIDisableSessionSharing));
      }

      set
      {
        this.setParameter(key_TWIDisableSessionSharing, value);
      }
    }

    public bool? EnableSessionSharing
    {
      get
      {
        return (bool?)(this.getParameter(key_enableSessionSharing));
      }
      set
      {
        setParameter(key_enableSessionSharing, value);
      }
    }

    /// <summary>
    /// Concatenates the set keys and values into a string
    /// </summary>
    public override string ToString()
    {
      string str = "LaunchOverride\nDerived from ";
      str += base.ToString();
      return str;
    }

    protected static readonly string key_TWIDisableSessionSharing = "TWIDisableSessionSharing";
    protected static readonly string key_enableSessionSharing = "EnableSessionSharing";
    private HashSet<string> alreadyAssigned = new HashSet<string>();
  }
}
