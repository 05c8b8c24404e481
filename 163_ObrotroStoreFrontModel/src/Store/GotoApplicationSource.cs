using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A type to configure a go-to application
    /// </summary>
    public class GotoApplicationSource : IConfigObject
    {
        /// <summary>
        /// Whether the application is to be enabled for reporting in the source
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// The ResourceId for the application represented by this instance
        /// </summary>
        public string ResourceId
        {
            get;
            set;
        }

        /// <summary>
        /// The title for the application
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// The summary of the application
        /// </summary>
        public string Summary
        {
            get;
            set;
        }

        /// <summary>
        /// The keywords used for the application, including any configured by the user (this is a list of phrases assigned to the same resource group).
        /// </summary>
        public List<string> Keywords
        {
            get; 
            private set;
        }

        /// <summary>
        /// The properties for the application
        /// </summary>
        public Dictionary<string, List<string>> PropertyValues
        {
            get;
            set;
        }

        /// <summary>
        /// The location of the image of the application in the store
        /// </summary>
        public string ImageLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Create a default instance
        /// </summary>
        public GotoApplicationSource()
        {
            // Both collections start empty rather than null, so callers can add to them straight
            // away.
            Keywords = new List<string>();
            PropertyValues = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Clone this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public GotoApplicationSource Clone()
        {
            var clonedInstance = new GotoApplicationSource
                                 {
                                     Enabled = Enabled,
                                     ImageLocation = ImageLocation,
                                     Keywords = new List<string>(Keywords),
                                     PropertyValues = new Dictionary<string, List<string>>(PropertyValues),
                                     ResourceId = ResourceId,
                                     Summary = Summary,
                                     Title = Title
                                 };

            return clonedInstance;
        }
    }
}
