/*
 * Records whether a store keeps subscriptions in local storage, together with the connection
 * string of its subscription database; both values are set only by the constructor.
 */
using System;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.Store.Summary
{
    public class StoreSubscriptionDatabaseSummary
    {
        /// <summary>
        /// Used for subscriptions synchronisation
        /// </summary>
        public bool UseLocalStorage { get; private set; }

        /// <summary>
        /// Connection String to the Database
        /// </summary>
        public DatabaseConnectionString DatabaseConnectionString { get; private set; }

        public StoreSubscriptionDatabaseSummary(bool useLocalStorage, DatabaseConnectionString connectionString)
        {
            this.UseLocalStorage = useLocalStorage;
            this.DatabaseConnectionString = connectionString;
        }
    }
}
