/*
 * Lets JSON responses be read either as a plain dictionary or through dynamic member access. The
 * extension methods read an HTTP response body as a string, parse it with JavaScriptSerializer and
 * cast the result to a string-keyed dictionary. ConvertJsonToDynamic wraps that dictionary in
 * DynamicDictionary, whose member get and set both lowercase the member name before touching the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Telemetry.Communication {
    // supports member access overrides 

    public class DynamicDictionary : DynamicObject {
        private readonly IDictionary<string, object> _dictionary;

        public DynamicDictionary() {
            this._dictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// Stores the given dictionary itself, so member sets on this object write into it and
        /// lookups read from it.
        /// </summary>
        public DynamicDictionary(IDictionary<string, object> dictionary) {
            this._dictionary = dictionary;
        }

        public int Count { get { return this._dictionary.Count; } }

        // Retrieving properties
        public override bool TryGetMember(GetMemberBinder binder, out object result) {
            // Lowercasing means reading obj.Token looks up "token", so a key stored with capital
            // letters can't be reached this way; a missing key returns false, which makes the
            // dynamic access fail at runtime.
            string name = binder.Name.ToLower();
            return this._dictionary.TryGetValue(name, out result);
        }

        // Setting properties
        public override bool TrySetMember(SetMemberBinder binder, object value) {
            // Setting Token and then token writes the same entry.
            this._dictionary[binder.Name.ToLower()] = value;
            return true;
        }
    }

    public static class CisClientExtensions {
        public static async Task<IDictionary<string, object>> ConvertJsonToDictionary(this HttpResponseMessage response) {
            var serializer = new JavaScriptSerializer();
            var jsonString = await response.Content.ReadAsStringAsync();
            // The cast expects the body's top-level JSON value to be an object.
            return (IDictionary<string, object>)serializer.DeserializeObject(jsonString);
        }

        public static async Task<dynamic> ConvertJsonToDynamic(this HttpResponseMessage response) {
            var serializer = new JavaScriptSerializer();
            var jsonString = await response.Content.ReadAsStringAsync();
            return new DynamicDictionary((IDictionary<string, object>)serializer.DeserializeObject(jsonString));
        }
    }
}
