using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFrontConfiguration.Model.Common
{
    /// <summary>
    ///     Represents a (name, value) pair for a data object
    /// </summary>
    public class ObjectData : IConfigObject
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ObjectData" /> class.
        /// </summary>
        /// <param name="name">Key name of the (name, value) pair.</param>
        public ObjectData(string name)
        {
            // Value starts null. The name is not checked for null or duplicates.
            this.Name = name;
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the value.
        /// </summary>
        /// <value>
        ///     The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        ///     Deep copy the ObjectData instance.
        /// </summary>
        /// <returns>Deep copied ObjectData</returns>
        public ObjectData Clone()
        {
            // Strings are immutable, so copying both references gives an independent copy.
            return new ObjectData(Name) { Value = Value };
        }
    }
}
