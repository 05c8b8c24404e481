using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    /// <summary>
    /// A collection of Audiences allowed by this service
    /// </summary>
    public class Audiences : List<Audience>, IConfigObject
    {
        public Audiences Clone()
        {
            // Each audience is cloned, so the lists share no elements.
            var clonedAudiences = new Audiences();
            ForEach(aud => clonedAudiences.Add(aud.Clone()));
            return clonedAudiences;
        }
    }
}
