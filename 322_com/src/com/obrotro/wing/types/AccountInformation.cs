using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Encapsulates a source account name in reference to a network administrative domain.
  /// </summary>
  public class AccountInformation
  {
    /// <summary>
    /// Returns the account's name; this is never null.
    /// </summary>
    public String Name { get; private set; }

    /// <summary>
    /// Returns the account info type; this is never null.
    /// </summary>
    public AccountInfoType Type { get; private set; }

    /// <summary>
    /// Constructs a new account information instance.
    /// </summary>
    /// <param name="name">the account name; this cannot be null</param>
    /// <param name="type">the account type; this cannot be null</param>
    public AccountInformation(String name, AccountInfoType type)
    {
      // Null arguments throw ArgumentException, not ArgumentNullException.
      if (name == null)
      {
        throw new ArgumentException("name cannot be null!");
      }
      if (type == null)
      {
        throw new ArgumentException("type cannot be null!");
      } 
      this.Name = name;
      this.Type = type;
    }

    /// <summary>
    /// Names are compared ordinally and case-sensitively, so names differing only in case are
    /// unequal.
    /// </summary>
    public override Boolean Equals(Object o)
    {
      AccountInformation i = o as AccountInformation;
      if (i == null)
      {
        return false;
      }
      return this.Name == i.Name && this.Type == i.Type;
    }

    public override Int32 GetHashCode()
    {
      // Name and Type are never null after construction, so this cannot throw.
      return this.Name.GetHashCode() ^ this.Type.GetHashCode();
    }
  }
}
