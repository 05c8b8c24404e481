namespace Obrotro.StoreFront.Model.Authentication
{
    using System.Collections.Generic;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     RequiredProperties
    /// </summary>
    public class RequiredProperties : List<string>, IConfigObject
    {
        #region IConfigObject Members

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public RequiredProperties Clone()
        {
            // Property names are strings, so copying them in order gives a list independent of
            // this one.
            var c = new RequiredProperties(); 
            ForEach(c.Add);
            return c;
        }

        #endregion
    }
}
