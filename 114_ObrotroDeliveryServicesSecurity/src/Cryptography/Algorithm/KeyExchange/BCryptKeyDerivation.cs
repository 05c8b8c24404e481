namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange
{
    using System;

    /// <summary>
    /// Each CNG key derivation names its function and parameters, which GetBytes passes to BCrypt.
    /// The managed implementations override GetBytes and have no description.
    /// </summary>
    public partial class BCryptKeyDerivation
    {
        protected virtual KeyDerivationDescription GetKeyDerivationDescription()
        {
            throw new NotSupportedException();
        }
    }
}
