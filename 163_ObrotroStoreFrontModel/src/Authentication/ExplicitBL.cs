namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     The Authentication service settings specific to explicit authentication
    /// </summary>
    public class ExplicitBL : IAuthenticationSettingsObject
    {
        /// <summary>
        ///     Gets or sets the authenticator.
        /// </summary>
        public string Authenticator { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [hide domain field].
        /// </summary>
        public bool HideDomainField { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [allow user password change].
        /// </summary>
        public PasswordChange AllowUserPasswordChange { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [allow zero length password].
        /// </summary>
        public bool AllowZeroLengthPassword { get; set; }

        /// <summary>
        ///     Gets or sets the show password expiry warning.
        /// </summary>
        public PasswordExpiryWarning ShowPasswordExpiryWarning { get; set; }

        /// <summary>
        ///     Gets or sets the password expiry warning period.
        /// </summary>
        public int PasswordExpiryWarningPeriod { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [require account SIDs].
        /// </summary>
        public bool RequireAccountSIDs { get; set; }

        /// <summary>
        ///     Gets or sets the domain selection.
        /// </summary>
        public DomainSelection DomainSelection { get; set; }

        /// <summary>
        ///     Gets or sets the account management policy.
        /// </summary>
        public AccountManagementPolicy AccountManagementPolicy { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [JSON service enabled].
        /// </summary>
        public bool JsonServiceEnabled { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ExplicitBL" /> class.
        /// </summary>
        public ExplicitBL()
        {
            // Both nested settings start non-null because Clone calls Clone on each of them.
            // Assigning null to either property makes Clone throw.
            DomainSelection = new DomainSelection();
            AccountManagementPolicy = new AccountManagementPolicy();
        }

        #region IConfigObject Members

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // DomainSelection and AccountManagementPolicy are cloned, so edits to the copy's
            // domain list or policy do not reach this instance. The remaining members are assigned
            // as they stand. Any property added to this class must also be listed here, or the
            // clone keeps its default value.
            return new ExplicitBL
                       {
                           AccountManagementPolicy = AccountManagementPolicy.Clone(),
                           Authenticator = Authenticator,
                           AllowUserPasswordChange = AllowUserPasswordChange,
                           AllowZeroLengthPassword = AllowZeroLengthPassword,
                           DomainSelection = DomainSelection.Clone(),
                           HideDomainField = HideDomainField,
                           PasswordExpiryWarningPeriod = PasswordExpiryWarningPeriod,
                           RequireAccountSIDs = RequireAccountSIDs,
                           ShowPasswordExpiryWarning = ShowPasswordExpiryWarning,
                           JsonServiceEnabled = JsonServiceEnabled
                       };
        }

        #endregion
    }
}
