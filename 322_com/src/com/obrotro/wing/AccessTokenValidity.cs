using com.obrotro.wing.types;

namespace com.obrotro.wing
{
  /// <summary>
  /// The result of checking an access token, with the password expiry facts a warning needs.
  /// </summary>
  public class AccessTokenValidity
  {
    public AccessTokenValidity(AccessTokenValidationResult validationResult)
    {
      this.ValidationResult = validationResult;
    }

    public AccessTokenValidationResult ValidationResult { get; private set; }

    /// <summary>True when the account's own policy asks to warn of the password's expiry.</summary>
    public bool IsPasswordWarningRequired { get; set; }

    /// <summary>Whole days until the password expires.</summary>
    public int DaysUntilPasswordExpiry { get; set; }
  }
}
