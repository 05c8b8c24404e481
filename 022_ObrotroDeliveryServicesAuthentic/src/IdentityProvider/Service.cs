using System;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
	/// <summary>
	/// Represents a service provided by an identity provider. This might be sign on or sign off.
	/// </summary>
	public class Service
	{
		/// <summary>
		/// Constant for redirect binding.
		/// </summary>
		public const string RedirectBinding = "redirect";

		/// <summary>
		/// Constant for post binding.
		/// </summary>
		public const string PostBinding = "post";

		/// <summary>
		/// Gets or sets the POST address of the service.
		/// </summary>
		public Uri PostAddress { get; set; }

		/// <summary>
		/// Gets or sets the redirect address of the servide.
		/// </summary>
		public Uri RedirectAddress { get; set; }

		/// <summary>
		/// Gets or sets the binding type of the underlying exposed service (e.g. HTTP-Redirect, HTTP-Post).
		/// </summary>
		public string Binding { get; set; }

		/// <summary>
		/// Gets a value indicating whether the protocol binding uses redirect.
		/// </summary>
		/// <returns><see lang="true"/> if the binding is redirect. <see lang="false"/> if not.</returns>
		public bool IsRedirectBinding()
		{
			// This is an exact, case-sensitive string comparison with the constant.
			return Binding == RedirectBinding;
		}

		/// <summary>
		/// Gets a value indicating whether the protocol binding uses post.
		/// </summary>
		/// <returns><see lang="true"/> if the binding is post. <see lang="false"/> if not.</returns>
		public bool IsPostBinding()
		{
			return Binding == PostBinding;
		}

		/// <summary>
		/// Gets the address appropriate for the binding used. (Redirect style will return the redirect address, post style the post address.)
		/// </summary>
		public Uri Address
		{
			get
			{
				// Any binding other than exactly "redirect", including null, selects the post
				// address.
				return IsRedirectBinding()
				       	? RedirectAddress
				       	: PostAddress;
			}
		}
	}
}
