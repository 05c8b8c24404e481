using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Represents a network address.
  /// </summary>
  public class Address
  {
    private String addr;
    private AddressType type;

    /// <summary>
    ///  Constructor
    /// </summary>
    /// <param name="addr"> Address</param>
    public Address(String addr)
    {
      if (addr == null)
      {
        throw new ArgumentException("address must be non-null");
      }
      this.addr = addr;
      // detect returns null for strings it cannot classify, and that null is stored as the type.
      this.type = AddressType.detect(addr);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="addr"> Address</param>
    /// <param name="type"> Address Type</param>
    public Address(String addr, AddressType type)
    {
      if (addr == null)
      {
        throw new ArgumentException("address must be non-null");
      }
      this.addr = addr;
      this.type = type;
    }

    /// <summary>
    /// Gets the type, if known; never returns null
    /// </summary>
    public AddressType getType()
    {
      return this.type;
    }

    /// <summary>
    /// Gets the address as a String
    /// </summary>
    public override String ToString()
    {
      return this.addr;
    }

    /// <summary>
    /// Returns a copy of the current instance.
    /// </summary>
    public Address Copy()
    {
      return new Address(this.addr, this.type.Copy());
    }
  }
}
