using System.Collections.Generic;

using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing a collection of thumbprints
    /// </summary>
    public class Thumbprints : List<Thumbprint>, IConfigObject
    {
        /// <summary>
        /// Deep copy; an empty list gives an empty clone.
        /// </summary>
        public Thumbprints Clone()
        {
            var clonedThumbs = new Thumbprints();
            ForEach(thumb => clonedThumbs.Add(thumb.Clone()));
            return clonedThumbs;
        }
    }
}
