using System;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    /// <summary>
    /// Tells which authentication method (by its feature id) was switched on or off.
    /// </summary>
    public class AuthenticationMethodEnabledChangedEventArgs : EventArgs
    {
        public AuthenticationMethodEnabledChangedEventArgs(string featureId, bool enabled)
        {
            FeatureId = featureId;
            Enabled = enabled;
        }

        public string FeatureId { get; private set; }

        public bool Enabled { get; private set; }
    }
}
