namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Claim class
    /// </summary>
    public class Claim : IConfigObject
    {
        /// <summary>
        ///     Gets the name
        /// </summary>
        public string Name { get; private set; }
       
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Initializes a new instance of the Claim class.
        /// </summary>
        /// <param name="name">The name.</param>
        public Claim(string name)
        {
            // Name is set only here, because its setter is private.
            Name = name;
        }

        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public Claim Clone()
        {
            // Name goes through the constructor because of the private setter. Both members are
            // strings, so the copy shares nothing editable with this claim.
            var c = new Claim(Name) { Type = Type };
            return c;
        }
        #endregion

        /// <summary>
        /// The to string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
