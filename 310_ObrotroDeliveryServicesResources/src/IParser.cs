namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    /// <summary>
    /// Interface to implement parsers to parse and format a string to and from a required type
    /// </summary>
    /// <typeparam name="T">Type expected from when a string is parsed</typeparam>
    public interface IParser<T>
    {
        /// <summary>
        /// Parses the string to the required type
        /// </summary>
        /// <param name="textValue">string to be parsed</param>
        /// <returns>The parsed value.</returns>
        T Parse(string textValue);

        /// <summary>
        /// Format the parsed value to a string
        /// </summary>
        /// <param name="value">Value to be formatted</param>
        /// <returns>The string representation of the value.</returns>
        string Format(T value);
    }
}
