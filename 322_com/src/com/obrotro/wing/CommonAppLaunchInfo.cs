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
    // What is launched, as the resource describes it; both kinds of launch carry these.

    public string Id { get { return (string)this.getParameter("Id"); } set { this.setParameter("Id", value); } }
    public string InternalName { get { return (string)this.getParameter("InternalName"); } set { this.setParameter("InternalName", value); } }
    public string FriendlyName { get { return (string)this.getParameter("FriendlyName"); } set { this.setParameter("FriendlyName", value); } }
    public string PublisherName { get { return (string)this.getParameter("PublisherName"); } set { this.setParameter("PublisherName", value); } }
    public bool ShowDesktopViewer { get { return (this.getParameter("ShowDesktopViewer") as bool?) ?? false; } set { this.setParameter("ShowDesktopViewer", value); } }
    public bool? HasClientHostedApps { get { return (bool?)this.getParameter("HasClientHostedApps"); } set { this.setParameter("HasClientHostedApps", value); } }
    public bool? UseConnectionBar { get { return (bool?)this.getParameter("UseConnectionBar"); } set { this.setParameter("UseConnectionBar", value); } }
    public bool? UseRTWIMode { get { return (bool?)this.getParameter("UseRTWIMode"); } set { this.setParameter("UseRTWIMode", value); } }
    public string CommandLine { get { return (string)this.getParameter("CommandLine"); } set { this.setParameter("CommandLine", value); } }

    public override string ToString()
    {
      return string.Join("\n", this.parameters.Select(p => p.Key + "=" + p.Value));
    }
  }
}
