namespace Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater
{
    using System;

    /// <summary>
    /// One endpoint from the metadata: a binding URI and its location. Bindings are compared as
    /// strings, ignoring case.
    /// </summary>
    public class Service
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Service" /> class.
        /// </summary>
        /// <param name="binding">
        /// The service binding
        /// </param>
        /// <param name="address">
        /// The service endpoint address
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// the binding is invalid
        /// </exception>
        public Service(Uri binding, Uri address)
        {
            // Only the Redirect, POST and Artifact bindings are accepted. Any other binding,
            // including SOAP, throws. While the metadata is being parsed, that exception ends the
            // run with ExceptionThrown.
            if (!binding.ToString().Equals(SamlConstants.RedirectBindingUri, StringComparison.OrdinalIgnoreCase)
                && !binding.ToString().Equals(SamlConstants.PostBindingUri, StringComparison.OrdinalIgnoreCase)
                && !binding.ToString().Equals(SamlConstants.ArtifactResolutionBindingUri, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentOutOfRangeException("binding");
            }

            this.Binding = binding;
            this.Address = address;
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        public Uri Address { get; private set; }

        /// <summary>
        /// Gets the binding.
        /// </summary>
        /// <value>The binding.</value>
        public Uri Binding { get; private set; }

        /// <summary>
        /// Returns true only for the HTTP-Redirect binding. Artifact services answer false here and
        /// to IsPostBinding, so they are never picked as sign-in or logout endpoints.
        /// </summary>
        public bool IsRedirectBinding()
        {
            return this.Binding.ToString().Equals(SamlConstants.RedirectBindingUri, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsPostBinding()
        {
            return this.Binding.ToString().Equals(SamlConstants.PostBindingUri, StringComparison.OrdinalIgnoreCase);
        }
    }
}
