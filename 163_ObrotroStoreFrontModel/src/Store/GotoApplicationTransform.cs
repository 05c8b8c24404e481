using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A type to represent the transform settings of a go-to application
    /// </summary>
    public class GotoApplicationTransform : IConfigObject
    {
        /// <summary>
        /// Enable or disable transforms
        /// </summary>
        public bool Enabled
        {
            get; 
            set;
        }

        /// <summary>
        /// The keyword that would need to be provided to the browser page in recv to mark the session as a go to application one.
        /// </summary>
        public string MarkerKeyword
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public GotoApplicationTransform Clone()
        {
            // Both members are a bool and a string, so copying them field by field gives a fully
            // independent copy.
            var clonedInstance = new GotoApplicationTransform
            {
                Enabled = Enabled,
                MarkerKeyword = MarkerKeyword
            };

            return clonedInstance;
        }
    }
}
