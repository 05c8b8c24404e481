using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing
{
  /// <summary>
  /// Launch settings kept as named parameters; the subclasses give each a typed property.
  /// </summary>
  public abstract class CommonAppLaunchInfo
  {
    protected readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

    protected internal virtual void setParameter(string key, object value)
    {
      this.parameters[key] = value;
    }

    protected internal object getParameter(string key)
    {
      object value;
      return this.parameters.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    /// Concatenates the set keys and values into a string
    /// </summary>
    public override string ToString()
    {
      return string.Join("\n", this.parameters.Select(p => p.Key + "=" + p.Value));
    }
  }
}
