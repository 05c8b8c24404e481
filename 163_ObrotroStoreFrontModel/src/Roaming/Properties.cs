using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class Properties : Dictionary<string, string>, IConfigObject
    {
        /// <summary>
        /// Keys and values are strings, so copying the pairs gives an independent dictionary.
        /// </summary>
        public Properties Clone()
        {
            var clonedProps = new Properties();
            Keys.ToList().ForEach((key) => { clonedProps.Add(key, this[key]); });
            
            return clonedProps;
        }
    }
}
