/*
 * Plain result of reading the explicit authentication section. It is filled once by
 * ExplicitSectionHandler.ExplicitSettings, and every later read returns the same object, so
 * setting a property here changes that shared copy.
 */
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	public class ExplicitSettings
	{
		public string AuthenticatorName { get; set; }

		public bool RequireAccountSIDs { get; set; }

		public bool HideDomainField { get; set; }

		public AllowPasswordChangeValue AllowUserPasswordChange { get; set; }

        public bool JsonServiceEnabled { get; set; }

		public PasswordExpiryWarningValue ShowPasswordExpiryWarning { get; set; }

        public AccountManagementPolicy AccountManagementPolicy { get; set; }

		public int PasswordExpiryWarningPeriod { get; set; }

		/// <summary>
		/// Filled with the default domain first; DefaultDomain is null when no domains are
		/// configured.
		/// </summary>
		public IList<string> Domains { get; set; }

		public string DefaultDomain { get; set; }

        public bool AllowZeroLengthPassword { get; set; }

	}
}
