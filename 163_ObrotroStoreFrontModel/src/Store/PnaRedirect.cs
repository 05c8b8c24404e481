using System;
using System.Diagnostics.CodeAnalysis;

using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent the settings associated with the PNA redirection service
    /// </summary>
    public class PnaRedirect : IConfigObject
    {
        /// <summary>
        /// The XmlConfigUrl of the service
        /// </summary>
        public Uri XmlConfigUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Make a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public PnaRedirect Clone()
        {
            // The same Uri object is reused. Uri cannot be changed after creation, so sharing it
            // is harmless.
            return new PnaRedirect { XmlConfigUrl = XmlConfigUrl };
        }
    }
}
