namespace Obrotro.StoreFront.Model.Authentication
{
    using System.ComponentModel;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The Authentication protocol choice .NET class
    /// </summary>
    [Description("A .NET class representing an Authentication protocol offered by an Authentication service")]
    public class AuthenticationProtocolChoice : IConfigObject
    {
        /// <summary>
        ///     Gets the name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enabled].
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the choice properties.
        /// </summary>
        /// <value>The choice properties.</value>
        public ChoiceProperties ChoiceProperties { get; set; }

        /// <summary>
        /// Gets or sets the relative URL.
        /// </summary>
        internal string RelativeUrl { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        internal string Path { get; set; }

        /// <summary>
        /// Initializes a new instance of the AuthenticationProtocol class.
        /// </summary>
        /// <param name="name">The name.</param>
        public AuthenticationProtocolChoice(string name)
        {
            // Name has a private setter, so it is fixed once constructed. ChoiceProperties starts
            // empty so Clone can call Clone on it, unless it is later set to null.
            Name = name;
            ChoiceProperties = new ChoiceProperties();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationProtocolChoice"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="relativeUrl">The relative URL.</param>
        /// <param name="path">The path.</param>
        public AuthenticationProtocolChoice(string name, bool enabled, string relativeUrl, string path) : this(name)
        {
            // The name-only constructor runs first, so ChoiceProperties exists before these values
            // are set.
            Enabled = enabled;
            RelativeUrl = relativeUrl;
            Path = path;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public AuthenticationProtocolChoice Clone()
        {
            // RelativeUrl and Path are internal and not set by this constructor, so they are
            // copied explicitly. ChoiceProperties is cloned rather than shared.
            var c = new AuthenticationProtocolChoice(Name) { ChoiceProperties = ChoiceProperties.Clone(), Enabled = Enabled, RelativeUrl = RelativeUrl, Path = Path };
            return c;
        }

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
