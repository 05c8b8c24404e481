/*
 * Stores named trust settings as configuration elements and converts them to and from the
 * TrustSettings model. The element holds its value as TrustValue, while the model uses
 * StoreFront.Model.Roaming.TrustValue. In both directions the value is formatted as its member
 * name and parsed back into the other enum.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    [ConfigurationCollection(typeof (TrustSettingElement), AddItemName = TrustSettingElementName)]
    [OrderedCollection]
    public class TrustSettingElementCollection : ConfigurationElementCollection<string, TrustSettingElement>, IConfigManagement
    {
        private const string TrustSettingElementName = "trustSetting";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            var trustSettings = configurationObject as TrustSettings;
            if (trustSettings == null)
                throw new NullReferenceException("TrustSettings");

            //remove all before adding
            Clear();

            foreach (KeyValuePair<string, StoreFront.Model.Roaming.TrustValue> pair in trustSettings)
            {
                var trustSettingEle = new TrustSettingElement();
                trustSettingEle.Name = pair.Key;
                // A model member named A becomes the element member named A, whatever numeric
                // values the two enums give it; a name missing from the target enum makes
                // Enum.Parse throw ArgumentException.
                trustSettingEle.Value =
                    (TrustValue) Enum.Parse(typeof (TrustValue), pair.Value.ToString());

                Add(trustSettingEle);
            }
        }

        public IConfigObject Get()
        {
            var trustSettings = new TrustSettings();
            // Get applies the reverse name-based conversion to each entry's Value, building a new
            // TrustSettings on every call.
            Entries().ToList().ForEach(ent => trustSettings.Add(ent.Name,
                                                                (StoreFront.Model.Roaming.TrustValue)
                                                                Enum.Parse(
                                                                    typeof (StoreFront.Model.Roaming.TrustValue),
                                                                    ent.Value.ToString())));
            return trustSettings;
        }
    }
}
