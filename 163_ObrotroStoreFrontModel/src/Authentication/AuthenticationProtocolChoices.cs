namespace Obrotro.StoreFront.Model.Authentication
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The authentication protocol choices .NET object collection
    /// </summary>
    [Description("A .NET class representing the Authentication protocols offered by an Authentication service")]
    public class AuthenticationProtocolChoices : Collection<AuthenticationProtocolChoice>, IConfigObject
    {
        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public AuthenticationProtocolChoices Clone()
        {
            var clonedProtocols = new AuthenticationProtocolChoices();
            // Each choice is cloned, so enabling or disabling a protocol on the copy leaves this
            // collection unchanged.
            Items.ForEach(itm => clonedProtocols.Add(itm.Clone()));
            return clonedProtocols;
        }
        #endregion
    }
}
