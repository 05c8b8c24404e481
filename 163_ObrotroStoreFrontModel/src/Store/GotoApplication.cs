using System.ComponentModel;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Represents the basic information to support a Go to Application action for the Group Policy client.
    /// </summary>
    /// 
    [Description("A .NET class representing a GotoApplication")]
    public class GotoApplication : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public string Name { get; private set; }
        /// <summary>
        /// Specifies the configured client type. Maps to a configured Client in WebClient
        /// </summary>
        public string Client { get; set; }

        /// <summary>
        /// Specifies the source of the GotoApplication
        /// </summary>
        public GotoApplicationSource Source { get; set; }
        /// <summary>
        /// Specifies the transform of the GotoApplication
        /// </summary>
        public GotoApplicationTransform Transform { get; set; }

        /// <summary>
        /// Constructs a GotoApplication. 
        /// </summary>
        public GotoApplication(string name)
        {
            this.Name = name;
            this.Source = new GotoApplicationSource();
            this.Transform = new GotoApplicationTransform();
        }

        public GotoApplication Clone()
        {
            // Name is passed to the constructor and set again in the initializer; Source and
            // Transform are deep-cloned and must be non-null.
            return new GotoApplication(this.Name)
                {
                    Name = this.Name,
                    Client = this.Client,
                    Transform = this.Transform.Clone(),
                    Source = this.Source.Clone()
                };
        }
    }
}
