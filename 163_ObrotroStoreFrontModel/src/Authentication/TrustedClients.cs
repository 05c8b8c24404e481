namespace Obrotro.StoreFront.Model.Authentication
{
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The Trusted client collection.
    /// </summary>
    public class TrustedClients : List<TrustedClient>, IConfigObject
    {
        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public TrustedClients Clone()
        {
            var c = new TrustedClients();
            // Each client is cloned, so the new list holds separate TrustedClient objects in the
            // same order.
            c.AddRange(this.Select(item => item.Clone()));
            return c;
        }
        #endregion
    }
}
