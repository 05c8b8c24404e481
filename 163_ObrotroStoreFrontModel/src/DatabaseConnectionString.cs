using Obrotro.StoreFrontConfiguration;

namespace Obrotro.StoreFront.Model
{
    /// <summary>
    /// Holds one named connection string entry. Only the connection string can be changed from
    /// outside the assembly; the name and provider are fixed once the entry is constructed.
    /// </summary>
    public class DatabaseConnectionString
    {
        /// <summary>
        /// Connection string name
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Connection string
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Provider name ("System.Data.SqlClient" for (sql server in most cases))
        /// </summary>
        public string ProviderName { get; internal set; }


        public DatabaseConnectionString(string name, string connectionString, string providerName)
        {
            Name = name;
            ConnectionString = connectionString;
            ProviderName = providerName;
        }

        /// <summary>
        /// Returns a new instance with the same three values, so changing the copy's
        /// ConnectionString leaves the original untouched.
        /// </summary>
        public DatabaseConnectionString Clone()
        {
            return new DatabaseConnectionString(Name, ConnectionString, ProviderName);
        }

        /// <summary>
        /// Returns only the connection string, without the name or provider.
        /// </summary>
        public override string ToString()
        {
            return ConnectionString;
        }
    }
}
