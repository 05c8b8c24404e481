using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class Plugins : List<string>, IConfigObject
    {
        /// <summary>
        /// Strings are immutable, so copying the entries is enough for a deep copy.
        /// </summary>
        public Plugins Clone()
        {
            var c = new Plugins();
            c.AddRange(this);
            return c;
        }
    }
}
