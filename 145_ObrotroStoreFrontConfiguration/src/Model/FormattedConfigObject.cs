using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFrontConfiguration.Model
{
    /// <summary>
    ///     Represents a config object that has a pretty-print ToString() override
    /// </summary>
    public class FormattedConfigObject : IConfigObject
    {
        /// <summary>
        ///     Forms the object into a human readable string
        /// </summary>
        /// <returns>The pretty-printed string representation</returns>
        public override string ToString()
        {
            // Reflects over the runtime type, so each public property of a derived class is
            // listed, one per line.
            return Utility.FormatPropertiesString(this);
        }
    }
}
