namespace Obrotro.StoreFront.Model.Authentication
{
    using System.Collections.Generic;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     Domain Selection setting
    /// </summary>
    public class DomainSelection : List<string>, IConfigObject
    {
        /// <summary>
        ///     Gets or sets the default domain.
        /// </summary>
        public string DefaultDomain { get; set; }

        #region IConfigObject Members

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public DomainSelection Clone()
        {
            // Copies DefaultDomain and every domain name in list order. Strings are immutable, so
            // the new list shares no editable state with this one.
            var c = new DomainSelection();
            c.DefaultDomain = DefaultDomain;
            ForEach(c.Add);
            return c;
        }

        #endregion
    }
}
