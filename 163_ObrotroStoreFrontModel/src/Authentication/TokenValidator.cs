using System;

namespace Obrotro.StoreFront.Model.Authentication
{
  /// <summary>
  /// Validator entry whose Id is fixed at construction. Only the verifying service id and the
  /// claims can be edited after that.
  /// </summary>
  public class TokenValidator : StoreFrontConfiguration.Interfaces.IConfigObject
  {
    /// <summary>
    /// TVS identifier. Non-configurable.
    /// </summary>
    public string Id { get; private set; }

    public string VerifyingTokenServiceId { get; set; }

    // Claims for the TVS, defaults to none.
    public Claims Claims { get; set; }

    public TokenValidator(string id)
    {
      this.Id = id;
      // Claims starts empty rather than null, because Clone calls Claims.Clone and needs a
      // non-null value.
      this.Claims = new Claims();
    }

    public TokenValidator Clone()
    {
      TokenValidator clone = new TokenValidator(this.Id)
      {
        VerifyingTokenServiceId = this.VerifyingTokenServiceId,
        Claims = this.Claims.Clone()
      };
      return clone;
    }

    /// <summary>
    /// Helper function for outputting the type in the view selection control.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // A null or empty Id is returned unchanged, with no suffix. Otherwise, Id "a" and service
      // "b" give "a:b".
      if (String.IsNullOrEmpty(this.Id))
        return this.Id;
      return String.Format("{0}:{1}", this.Id, this.VerifyingTokenServiceId);
    }
  }
}
