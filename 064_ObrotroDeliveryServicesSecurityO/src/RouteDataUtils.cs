namespace Obrotro.DeliveryServices.Security.ObneZo
{
    using System.Web.Routing;

    /// <summary>
    /// Reads typed values from route values and route data tokens.
    /// </summary>
    public static class RouteDataUtils
    {
        /// <summary>
        /// The value under <paramref name="key"/>, or the default of <typeparamref name="T"/> when
        /// the dictionary is null, the key is absent or the value has another type.
        /// </summary>
        public static T GetRouteDataObject<T>(this RouteValueDictionary values, string key)
        {
            object value;
            return values != null && key != null && values.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }
    }
}
