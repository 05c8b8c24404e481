using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing section of the configuration of a StoreFront Windows Service
    /// </summary>
    public class Authorization : IConfigObject
    {
        public Roles Roles { get; set; }

        /// <summary>
        /// Starts with an empty role list so Clone and callers never see a null Roles.
        /// </summary>
        public Authorization()
        {
            Roles = new Roles();
        }

        public Authorization Clone()
        {
            // Roles are deep-copied, so changes to the clone's roles do not reach this instance.
            var authorizationClone = new Authorization()
                                         {
                                             Roles = Roles.Clone()
                                         };
            return authorizationClone; 
        }
    }
}
