/*
 * Maps setting names to setting objects. Clone copies each value under the same key, and
 * GetWebReceiverSetting finds a setting by its type.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class WebReceiverSettings : Dictionary<string, IWebReceiverSettingsObject>
    {
        public WebReceiverSettings Clone()
        {
            var clone = new WebReceiverSettings();

            // All keys are setting names, values are setting objects
            foreach (var key in this.Keys)
            {
                clone.Add(key, this[key].Clone());
            }

            return clone;
        }

        public T GetWebReceiverSetting<T>()
        {
            // Returns the first value assignable to T, or default(T) if none matches. Dictionary
            // enumeration order is unspecified, so when several values share that type the result
            // is not tied to any key.
            var setting = this.Values.FirstOrDefault(webSetting => webSetting is T);

            return (setting != null) ? (T)setting : default(T);
        }
    }
}
