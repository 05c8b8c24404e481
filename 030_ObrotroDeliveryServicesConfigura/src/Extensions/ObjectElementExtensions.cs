namespace Obrotro.DeliveryServices.Configuration.Extensions
{
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Builds the object that an <see cref="ObjectElement"/> of a configured list stands for.
    /// </summary>
    public static class ObjectElementExtensions
    {
        /// <summary>
        /// Creates the object through the factory type named by the element's value, handing that
        /// factory the configuration section named by the element's name, for example
        /// &lt;add name="obrotro.deliveryservices/textFileLogger" value="Obrotro.DeliveryServices.Logging.TextFileLoggerFactory, Obrotro.DeliveryServices.Logging" /&gt;.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The object the factory created.</returns>
        public static object CreateObject(this ObjectElement element)
        {
            return ObjectFactory.CreateObjectFromFactory(element.Value, ConfigurationUtil.GetSection(element.Name));
        }
    }
}
