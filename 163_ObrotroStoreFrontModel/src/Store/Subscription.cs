using System.Diagnostics.CodeAnalysis;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent Subscription Store settings
    /// </summary>
    public class Subscription : IConfigObject
    {
        /// <summary>
        /// Determines whether subscriptions are enabled.
        /// </summary>
        public bool Enabled
        {
            get; 
            set;
        }

        /// <summary>
        /// The connection string to the sql database
        /// </summary>
        public string ConnectionString
        {
            // The setter is internal, so code outside this assembly can read the connection string
            // but not change it.
            get;
            internal set;
        }

        /// <summary>
        /// The name of the provider to be used (such as System.Data.SqlClient)
        /// </summary>
        public string FactoryName
        {
            get; 
            set;
        }

        /// <summary>
        /// Create a copy of this instance
        /// </summary>
        /// <returns>A copy of this instance</returns>
        public Subscription Clone()
        {
            // All members are a bool or strings, so the copy shares nothing that can be changed.
            return new Subscription { Enabled = Enabled, ConnectionString = ConnectionString, FactoryName = FactoryName };
        }

        /// <summary>
        /// ToString method
        /// </summary>
        /// <returns>A formatted string containing the values of this instance</returns>
        public override string ToString()
        {
            // The connection string is written into the output as it is.
            return string.Format("Enabled:{0},Connection:{1},Factory:{2}", Enabled, ConnectionString, FactoryName);
        }

    }
}
