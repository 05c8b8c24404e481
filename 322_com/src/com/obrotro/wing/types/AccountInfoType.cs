using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Names type names for accounts.
  /// </summary> 
  public class AccountInfoType
  {
    /// <summary>Account type indicating a UPN-style name</summary>
    public static readonly AccountInfoType UPN = new AccountInfoType("UPN");
    /// <summary>Account type indicating a SAM-style name</summary>
    public static readonly AccountInfoType SAM = new AccountInfoType("SAM");
    /// <summary>Account type indicating a SID</summary>
    public static readonly AccountInfoType SID = new AccountInfoType("SID");

    /// <summary>
    /// The account type
    /// </summary>
    public String Type { get; private set; }

    /// <summary>
    /// The constructor is protected, so subclasses can add types. Equality goes by the Type string,
    /// not by instance.
    /// </summary>
    protected AccountInfoType(String type)
    {
      this.Type = type;
    }

    /// <summary>
    /// A String representation of the type
    /// </summary>
    public override String ToString()
    {
      return this.Type;
    }

    public override Boolean Equals(Object o)
    {
      AccountInfoType t = o as AccountInfoType;
      if (t == null)
      {
        return false;
      }
      // The comparison is case-sensitive, so "upn" does not equal UPN.
      return this.Type == t.Type;
    }

    public override Int32 GetHashCode()
    {
      // Equal Type strings give equal hashes, matching Equals.
      return Type.GetHashCode();
    }
  }
}
