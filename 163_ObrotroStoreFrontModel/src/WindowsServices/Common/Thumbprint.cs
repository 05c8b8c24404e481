using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing configuration of a StoreFront Windows Service
    /// </summary>
    public class Thumbprint : IConfigObject
    {
        /// <summary>
        /// Gets or sets the thumbprint name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Name is fixed at construction; only the value can change afterwards.
        /// </summary>
        public string ThumbprintValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the Thumbprint class.
        /// </summary>
        public Thumbprint(string name)
        {
            Name = name;
        }

        public Thumbprint Clone()
        {
            // Strings are immutable, so copying the name and value makes an independent clone.
            var thumbClone = new Thumbprint(Name)
            {
                ThumbprintValue = ThumbprintValue,
            };

            return thumbClone;
        }
    }
}
