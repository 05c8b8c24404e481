/*
 * Newtonsoft.Json converters that read interface-typed data into a chosen concrete type. One
 * handles lists and one handles single objects.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions
{
    public class InterfaceConverters
    {
        /// <summary>
        /// CanConvert always returns true, so this converter runs for whatever member or serializer
        /// it is attached to.
        /// </summary>
        public class ListInterfaceConverter<TInterface, TConcrete> : JsonConverter where TConcrete : TInterface
        {
            public override bool CanConvert(System.Type objectType)
            {
                return true;
            }

            public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            {
                // The array is read as List<TConcrete> and then cast element by element into a new
                // List<TInterface>.
                var items = serializer.Deserialize<List<TConcrete>>(reader);
                return items.Cast<TInterface>().ToList();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Writes the value with the serializer's normal handling.
                serializer.Serialize(writer, value);
            }
        }

        /// <summary>
        /// Newtonsoft calls Create for the instance and then fills its properties from the JSON.
        /// TConcrete therefore needs a public parameterless constructor.
        /// </summary>
        public class InterfaceConverter<TInterface, TConcrete> : CustomCreationConverter<TInterface> where TConcrete : TInterface, new()
        {
            public override TInterface Create(System.Type objectType)
            {
                return new TConcrete();
            }
        }
    }
}
