namespace com.obrotro.wing.types
{
  /// <summary>
  /// An account's SID with its SAM and user principal names.
  /// </summary>
  public class FullAccountInfo
  {
    public FullAccountInfo(string sid, string samAccountName, string userPrincipalName)
    {
      this.Sid = sid;
      this.SamAccountName = samAccountName;
      this.UserPrincipalName = userPrincipalName;
    }

    public string Sid { get; private set; }

    public string SamAccountName { get; private set; }

    public string UserPrincipalName { get; private set; }
  }
}
