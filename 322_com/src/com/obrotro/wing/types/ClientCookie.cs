namespace com.obrotro.wing.types
{
  /// <summary>
  /// A name and value a resource asks the client to keep, with where it applies.
  /// </summary>
  public class ClientCookie
  {
    public ClientCookie(string name, string value, string target)
    {
      this.Name = name;
      this.Value = value;
      this.Target = target;
    }

    public string Name { get; private set; }

    public string Value { get; private set; }

    public string Target { get; private set; }
  }
}
