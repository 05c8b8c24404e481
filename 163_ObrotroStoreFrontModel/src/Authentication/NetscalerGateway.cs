namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The NetscalerGateway .NET class
    /// </summary>
    public class NetscalerGateway : IConfigObject
    {
        /// <summary>
        /// Initializes a new instance of the NetscalerGateway class.
        /// </summary>
        /// <param name="name">Name of the gateway</param>
        public NetscalerGateway(string name)
        {
            // Name can only be set here. NetscalerGateways matches gateways on it, ignoring case,
            // so it acts as the gateway's key.
            Name = name;
            NetscalerEndpoints = new NetscalerEndpoints();
            Members = new Members(); 
        }

        #region interface IConfigObject
        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public NetscalerGateway Clone()
        {
            // Name goes through the constructor because its setter is private. The members and
            // endpoints that constructor creates are then replaced with copies of this gateway's.
            var c = new NetscalerGateway(Name) { Members = Members.Clone(), NetscalerEndpoints = NetscalerEndpoints.Clone() };
            return c;
        }
        #endregion

        /// <summary>
        ///  Gets the name 
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the Members.
        /// </summary>
        public Members Members { get; set; }

        /// <summary>
        /// Gets or sets the NetscalerEndpoints.
        /// </summary>
        public NetscalerEndpoints NetscalerEndpoints { get; set; }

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
