using Obrotro.RalveVan.Cloud.DataStore.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    /// <summary>
    /// Contract for the central configuration store client. Most operations come as a pair, one
    /// synchronous and one returning a Task, and the two members of a pair take the same
    /// parameters. Keep those signatures in step when either one changes. Every implementation of
    /// this interface has to be updated whenever a member is added or a signature changes.
    /// </summary>
    public interface IDataStoreClient
    {
        /// <summary>
        /// Read-write, so a caller can replace this client after construction. Code that uses it
        /// should read the property at the point of use rather than keep its own copy, or it may
        /// keep working with a replaced instance.
        /// </summary>
        HierarchicalKeyMultiValueClient HkmvClient { get; set; }
        /// <summary>
        /// Read-write for the same reason as HkmvClient, and the same rule applies: read it when
        /// needed rather than holding on to an earlier value.
        /// </summary>
        AclClient AclClient { get; set; }

        /// <summary>
        /// Get the customer ID for this client
        /// </summary>
        /// <returns>A string containing the customer ID</returns>
        string GetCustomerId();

        /// <summary>
        /// Gets all customers stored in the data store asynchronously.
        /// Note: Due to the DataStore implementation all customers's will be returned except MSDEV GUID's
        /// </summary>
        /// <param name="limit">The number of returned results</param>
        /// <returns>A collection of all customerIds stored in the data store</returns>
        Task<IList<string>> EnumerateCustomersAsync(int limit = 1000);

        /// <summary>
        /// Gets all CUST_ACTIVE customers stored in the data store asynchronously.
        /// Note: Due to the DataStore implementation all customers's will be returned except MSDEV GUID's
        /// </summary>
        /// <param name="limit">The number of returned results</param>
        /// <returns>A collection of all active customerIds stored in the data store</returns>
        Task<IList<string>> EnumerateActiveCustomersAsync(int limit = 1000);

        /// <summary>
        /// Gets all customers stored in the data store that are in a particular state asynchronously.
        /// Note: Due to the DataStore implementation all customers's will be returned except MSDEV GUID's
        /// </summary>
        /// <param name="states">The required states. E.g.; CUST_ACTIVE</param>
        /// <param name="op">Should these states be included or excluded</param>
        /// <param name="limit">The number of returned results</param>
        /// <returns>A collection of customerIds stored in the data store that are in a particular state</returns>
        Task<IList<string>> EnumerateCustomersByStateAsync(List<string> states, DataStoreClient.stateOperation op= DataStoreClient.stateOperation.include, int limit = 1000, bool includeSymbolicLinks = false);

        /// <summary>
        /// Gets the known control plane Ids asynchronously
        /// </summary>
        /// <param name="limit">The number of returned results</param>
        Task<IList<string>> EnumerateControlPlanesAsync(int limit = 1000);

        /// <summary>
        /// Gets customer metadata
        /// </summary>
        /// <param name="customerId">a string containing the customer ID</param>
        /// <returns>A hierarchical key multi value object containing customer data</returns>
        Task<HierarchicalKeyMultiValue> GetCustomerAsync(string customerId);

        /// <summary>
        /// Gets all customers stored in the data store accessible to this client e.g.; for this VPC
        /// Note: Due to the DataStore implementation all customer's will be returned except MSDEV GUID's
        /// </summary>
        /// <param name="limit">The number of returned results</param>
        /// <returns>A collection of hkmv customers objects stored in the data store accessible to this client</returns>
        Task<List<HierarchicalKeyMultiValue>> GetAllCustomersAsync(int limit = 1000);

        /// <summary>
        /// Gets the control plane id form the datastore
        /// </summary>
        /// <param name="customerId">a string containing the customer ID</param>
        /// <returns>A string containing the ralvevan control plane id</returns>
        Task<string> GetControlPlaneIdAsync(string customerId = null);

        /// <summary>
        /// Gets all customers stored in the data store synchronously.
        /// Note: Due to the DataStore implementation all customers's will be returned except MSDEV GUID's
        /// </summary>
        /// <param name="limit">The number of returned results</param>
        /// <returns>A collection of all customerIds stored in the data store</returns>
        List<string> EnumerateCustomers(int limit = 1000);

        /// <summary>
        /// Gets customer metadata synchronously
        /// </summary>
        /// <param name="customerId">A string containing the customer ID</param>
        /// <returns>A hierarchical key multi value object containing customer data</returns>
        HierarchicalKeyMultiValue GetCustomer(string customerId);

        /// <summary>
        /// Gets all customers stored in the data store accessible to this client e.g.; for this VPC synchronously
        /// Note: Due to the DataStore implementation all customer's will be returned except MSDEV GUID's
        /// </summary>
        /// <param name="limit">The number of returned results</param>
        /// <returns>A collection of hkmv customers objects stored in the data store</returns>
        List<HierarchicalKeyMultiValue> GetAllCustomers(int limit = 1000);

        /// <summary>
        /// Gets the control plane id from the datastore synchronously
        /// </summary>
        /// <param name="customerId">A string containing the customer ID</param>
        /// <returns>A string containing the ralvevan control plane id</returns>
        string GetControlPlaneId(string customerId = null);

        /// <summary>
        /// Takes no customerId, unlike most lookups here, so the result depends only on how the
        /// client itself is set up. This contract offers no Task-returning variant, so a caller on
        /// an async path blocks on this call.
        /// </summary>
        string GetServiceBusConnectionString();

        /// <summary>
        /// Returns the string "pong" if the connection to the data store is live
        /// </summary>
        string Ping();

        /// <summary>
        /// Gets the vpc configuration data from the datastore
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Task<Dictionary<string, string>> GetVpcAsync();

        /// <summary>
        /// Gets the AWS configuration data from the datastore
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Task<Dictionary<string, string>> GetAmazonAsync();

        /// <summary>
        /// Gets the AD configuration data from the datastore
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Task<Dictionary<string, string>> GetAdAsync();

        /// <summary>
        /// Gets the NetScaler configuration data from the datastore
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Task<Dictionary<string, string>> GetNetScalerAsync();

        /// <summary>
        /// Gets the Bastion configuration data from the datastore
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Task<Dictionary<string, string>> GetBastionAsync();

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <returns>A dictionary containing the database Hostname</returns>
        Task<DataStoreClient.hkmv> GetDatabasesAsync();

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <param name="customerId">the customer ID</param>
        Task<DataStoreClient.hkmv> GetDatabaseForCustomerAsync(string customerId);

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <param name="dbname">the dbname</param>
        Task<Dictionary<string, string>> GetDatabaseCredentialsAsync(string dbname);

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <param name="customerId">the customer ID</param>
        Task<Dictionary<string, string>> GetDatabaseCredentialsForCustomerAsync(string customerId);

        /// <summary>
        /// Gets the resource provider configuration information from the datastore
        /// </summary>
        /// <returns>A dictionary containing the resource provider</returns>
        Task<Dictionary<string, object>> GetResourceProviderAsync();

        /// <summary>
        /// Gets the config service configuration information from the datastore
        /// </summary>
        /// <returns>A dictionary containing the RDS configuration URLs</returns>
        Task<Dictionary<string, object>> GetConfigServiceAsync();

        /// <summary>
        /// Gets the RDS configuration information from the datastore
        /// </summary>
        /// <returns>A dictionary containing the RDS configuration URLs</returns>
        Task<Dictionary<string, object>> GetRdsAsync();

        /// <summary>
        /// Gets the CWC configuration URLs from the datastore
        /// </summary>
        /// <returns>A dictionary containing the CWC configuration URLs</returns>
        Task<Dictionary<string, object>> GetCwcAsync();

        /// <summary>
        /// Gets the PTAH configuration information from the datastore
        /// </summary>
        /// <returns>A dictionary containing the PTAH configuration</returns>
        Task<Dictionary<string, string>> GetPtahDataForCustomerAsync(string customerId);

        /// <summary>
        /// Sets the PTAH data for a customer and returns the PTAH data from the datastore
        /// </summary>
        /// <returns>A dictionary containing the PTAH configuration</returns>
        Task<Dictionary<string, string>> SetPtahDataForCustomerAsync(string customerId, Dictionary<string, string> data);

        /// <summary>
        /// Gets the vpc configuration data from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Dictionary<string, string> GetVpc();

        /// <summary>
        /// Gets the AWS configuration data from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Dictionary<string, string> GetAmazon();

        /// <summary>
        /// Gets the AD configuration data from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Dictionary<string, string> GetAd();

        /// <summary>
        /// Gets the NetScaler configuration data from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Dictionary<string, string> GetNetScaler();

        /// <summary>
        /// Gets the Bastion configuration data from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the configuration data</returns>
        Dictionary<string, string> GetBastion();

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <returns>A dictionary containing the database Hostname</returns>
        DataStoreClient.hkmv GetDatabases();

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <param name="customerId">the customer ID</param>
        DataStoreClient.hkmv GetDatabaseForCustomer(string customerId);

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <param name="dbname">the dbname</param>
        Dictionary<string, string> GetDatabaseCredentials(string dbname);

        /// <summary>
        /// Gets the Database information from the datastore
        /// </summary>
        /// <param name="customerId">the customer ID</param>
        Dictionary<string, string> GetDatabaseCredentialsForCustomer(string customerId);

        /// <summary>
        /// Gets the Database Connection String for a customer using component reference and credentials from the datastore
        /// </summary>
        /// <returns>A string containing the connection string</returns>
        string GetDatabaseConnection(string customerId, bool server = false);

        /// <summary>
        /// Gets the Database Connection String for a customer using component reference and credentials from the datastore asynchronously
        /// </summary>
        /// <returns>A string containing the connection string</returns>
        Task<string> GetDatabaseConnectionAsync(string customerId, bool server = false);

        /// <summary>
        /// Gets the DDC List.
        /// </summary>
        /// <param name="customerId">the ID of the customer (can be a guid, tenant or customer ID)</param>
        /// <returns>A list of DDCs for the user including whether they will use staging or not</returns>
        DDCList GetDDCsForCustomer(string customerId = null);

        /// <summary>
        /// Gets the DDC List asynchronously.
        /// </summary>
        /// <param name="customerId">the ID of the customer (can be a guid, tenant or customer ID)</param>
        /// <returns>A list of DDCs for the user including whether they will use staging or not</returns>
        Task<DDCList> GetDDCsForCustomerAsync(string customerId = null);

        /// <summary>
        /// Gets the resource provider configuration information from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the resource provider</returns>
        Dictionary<string, object> GetResourceProvider();

        /// <summary>
        /// Gets the config service configuration information from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the RDS configuration URLs</returns>
        Dictionary<string, object> GetConfigService();

        /// <summary>
        /// Gets the RDS configuration information from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the RDS configuration URLs</returns>
        Dictionary<string, object> GetRds();

        /// <summary>
        /// Gets the CWC configuration URLs from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the CWC configuration URLs</returns>
        Dictionary<string, object> GetCwc();

        /// <summary>
        /// Gets the control plane metadata from the datastore
        /// </summary>
        /// <returns>A dictionary of dictionaries containing the control plane metadata</returns>
        Dictionary<string, Dictionary<string, object>> GetControlPlaneMetadata();

        /// <summary>
        /// Gets the provisioning data for a given customer as a set of key value pairs
        /// Note: customerId can be null if this client is scoped to a single customer
        /// </summary>
        /// <param name="customerId">the ID of the customer</param>
        /// <returns>A dictionary containing the provisioning data</returns>
        Dictionary<string, string> GetProvisioningDataForCustomer(string customerId);

        /// <summary>
        /// Sets the provisioning data for a given customer and returns the provisioning data from the datastore
        /// Note: customerId can be null if this client is scoped to a single customer
        /// </summary>
        /// <param name="customerId">the ID of the customer</param>
        /// <param name="data">the data to set</param>
        /// <returns>A dictionary containing the provisioning data</returns>
        Dictionary<string, string> SetProvisioningDataForCustomer(string customerId, Dictionary<string, string> data);

        /// <summary>
        /// Gets the PTAH configuration information from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the PTAH configuration</returns>
        Dictionary<string, string> GetPtahDataForCustomer(string customerId);

        /// <summary>
        /// Sets the PTAH data for a customer and returns the PTAH data from the datastore synchronously
        /// </summary>
        /// <returns>A dictionary containing the PTAH configuration</returns>
        Dictionary<string, string> SetPtahDataForCustomer(string customerId, Dictionary<string, string> data);

        /// <summary>
        /// Deletes a single key attachment asynchronously
        /// </summary>
        Task<IList<HierarchicalKeyMultiValueAttachment>> DeleteKeyAttachmentAsync(string controlplane, string key, string attachmentName);

        /// <summary>
        /// Uploads a key attachment asynchronously
        /// </summary>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key</param>
        /// <param name="attachmentName">the name of the file to be uploaded</param>
        /// <param name="localFileName">a local file name containing the attachment data</param>
        /// <param name="contentType">the content type of the attachment</param>
        Task<HierarchicalKeyMultiValueAttachment> UpsertKeyAttachmentAsync(string controlplane, string key, string attachmentName, string localFileName, string contentType);

        /// <summary>
        /// Uploads a key attachment asynchronously
        /// </summary>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key</param>
        /// <param name="attachmentName">the attachment</param>
        /// <param name="stream">the attachment data</param>
        /// <param name="contentType">the content type of the attachment</param>
        Task<HierarchicalKeyMultiValueAttachment> UpsertKeyAttachmentAsync(string controlplane, string key, string attachmentName, Stream stream, string contentType);

        /// <summary>
        /// Downloads a key attachment
        /// </summary>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key</param>
        /// <param name="attachmentName">the attachment name</param>
        /// <param name="stream">An open stream up to where the attachment will be downloaded</param>
        /// <returns>true if the attachment was successfully downloaded</returns>
        Task<bool> GetKeyAttachmentAsync(string controlplane, string key, string attachmentName, Stream stream);

        /// <summary>
        /// Downloads a key attachment
        /// </summary>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key</param>
        /// <param name="attachmentName">the attachment name</param>
        /// <param name="localFileName">a local file name up to where the attachment will be downloaded</param>
        /// <returns>true if the attachment was successfully downloaded</returns>
        Task<bool> GetKeyAttachmentAsync(string controlplane, string key, string attachmentName, string localFileName);

        /// <summary>
        /// Gets the attachments associated with a key asynchronously
        /// </summary>
        Task<IList<HierarchicalKeyMultiValueAttachment>> GetKeyAttachmentsAsync(string controlplane, string key);
        
        /// <summary>
        /// Gets the value associated with a given key as an open type synchronously
        /// </summary>
        /// <param name="key">the key</param>
        /// <returns>A dictionary of key value pairs</returns>
        Dictionary<string, object> GetKeyValue(string key);

        /// <summary>
        /// Gets the value associated with a given key as an open type synchronously
        /// </summary>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key</param>
        /// <returns>A dictionary of key value pairs</returns>
        Dictionary<string, object> GetKeyValue(string controlplane, string key);

        /// <summary>
        /// Gets the value associated with a given key as an types synchronously
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="key">the key to look up</param>
        /// <returns>a custom type containing the key's value</returns>
        T GetKeyValue<T>(string key);

        /// <summary>
        /// Gets the value associated with a given key as an types synchronously
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key to look up</param>
        /// <returns>a custom type containing the key's value</returns>
        T GetKeyValue<T>(string controlplane, string key);

        /// <summary>
        /// Gets the value of all keys containing (but not equal to) the specified key name and returns as a collection of hkmv object
        /// </summary>
        /// <param name="key">The key to look up</param>
        /// <param name="depth">The depth of the key parameter to search</param>
        /// <param name="limit">The number of results to return. Default is 100</param>
        /// <returns>A collection of hkmv objects.</returns>
        Task<List<HierarchicalKeyMultiValue>> GetKeyValueWildAsync(string key, int depth = 0, int limit = 100);
        /// <summary>
        /// Gets the value of all keys containing (but not equal to) the specified key name and returns as a collection of hkmv object (synchronously)
        /// </summary>
        /// <param name="key">The key to look up</param>
        /// <param name="depth">The depth of the key parameter to search</param>
        /// <param name="limit">The number of results to return. Default is 100</param>
        /// <returns>A collection of hkmv objects.</returns>
        List<HierarchicalKeyMultiValue> GetKeyValueWild(string key, int depth = 0, int limit = 100);

        /// <summary>
        /// Gets a hkmv object from a key synchronously based on a known depth
        /// </summary>
        /// <param name="key">The key to look up</param>
        /// <param name="depth">The depth of the key parameter to search</param>
        /// <param name="limit">The max number of results (Default = 100 - used in circuit breaker) </param>
        /// <returns>A hkmv object from a key</returns>
        DataStoreClient.hkmv GetKeyValue(string key, int depth, int limit = 100);

        /// <summary>
        /// Gets a hkmv object from a key and control plane synchronously based on a known depth
        /// </summary>
        /// <param name="controlplane">The control plane</param>
        /// <param name="key">The key to look up</param>
        /// <param name="depth">The depth of the key parameter to search</param>
        /// <param name="limit">The max number of results (Default = 100 - used in circuit breaker) </param>
        /// <returns>A hkmv object from a key</returns>
        DataStoreClient.hkmv GetKeyValue(string controlplane, string key, int depth, int limit = 100);

        /// <summary>
        /// Gets the value associated with a given key as an types.
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="key">the key to look up</param>
        /// <returns>a custom type containing the key's value</returns>
        Task<T> GetKeyValueAsync<T>(string key);

        /// <summary>
        /// Gets the value associated with a given key as an types.
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">the key to look up</param>
        /// <returns>a custom type containing the key's value</returns>
        Task<T> GetKeyValueAsync<T>(string controlplane, string key);

        /// <summary>
        /// Gets a hkmv object from a key asynchronously based on a known depth
        /// </summary>
        /// <param name="key">The key to look up</param>
        /// <param name="depth">The depth of the key parameter to search</param>
        /// <param name="limit">The max number of results (Default = 100 - used in circuit breaker) </param>
        /// <returns>A hkmv object from a key</returns>
        Task<DataStoreClient.hkmv> GetKeyValueAsync(string key, int depth, int limit = 100);

        /// <summary>
        /// Gets a hkmv object from a key and control plane asynchronously based on a known depth
        /// </summary>
        /// <param name="controlplane">The control plane</param>
        /// <param name="key">The key to look up</param>
        /// <param name="depth">The depth of the key parameter to search</param>
        /// <param name="limit">The max number of results (Default = 100 - used in circuit breaker) </param>
        /// <returns>A hkmv object from a key</returns>
        Task<DataStoreClient.hkmv> GetKeyValueAsync(string controlplane, string key, int depth, int limit = 100);
        /// <summary>
        /// Sets a value at a given key. It will attempt to merge existing data at the destination with the data provided
        /// </summary>
        /// <param name="key">Key name as a file system style concept i.e.; /config/rds/</param>
        /// <param name="data">Hkmv hierarchical key multi value object containing the key / value pairs to add / remove / edit at the destination key</param>
        /// <param name="mergeArrayHandling">How arrays should be merged</param>
        /// <param name="conditions">
        /// A set of "_ccond": "[expression]" which allows the ability to define the conditions on the don't exist: ?someValue or fail or skip
        /// </br>
        /// <example>
        /// <code>
        /// { "key1": { "value1": "value2", "value2": "value3", "_ccond": "?test1 && ?test2" }  }
        /// { "key2": { "value3": "value4", "value4": "value5", "_ccond": "key1.fail() and key1.value2.fail()" }  }
        /// { "key3": { "value5": "value6", "value6": "value7", "_ccond": "2 == ?test1 && !?test2 || !(?test3 && !?test4)" }  }
        /// { "key4": { "value7": "value8", "value8": "value9", "_ccond": "key1.value1 == value2 and not key2.value3() or key3.value4 == value5" }  }
        /// </code>  
        /// </example>
        /// </br>
        /// Note: variables {{version}} and {{content-md5}} are reserved to request the latest version of an object or an md5 hash of the requested object value and can be used in conditions as well
        /// </param>
        /// <returns>The data at the requested location which will have been merged with the request</returns>
        Dictionary<string, object> SetKeyValue(string key, object data, string conditions = null, Newtonsoft.Json.Linq.MergeArrayHandling mergeArrayHandling = Newtonsoft.Json.Linq.MergeArrayHandling.Merge);

        /// <summary>
        /// Sets a value at a given key. It will attempt to merge existing data at the destination with the data provided
        /// </summary>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">Key name as a file system style concept i.e.; /config/rds/</param>
        /// <param name="data">Hkmv hierarchical key multi value object containing the key / value pairs to add / remove / edit at the destination key</param>
        /// <param name="mergeArrayHandling">How arrays should be merged</param>
        /// <param name="conditions">
        /// A set of "_ccond": "[expression]" which allows the ability to define the conditions on the don't exist: ?someValue or fail or skip
        /// </br>
        /// <example>
        /// <code>
        /// { "key1": { "value1": "value2", "value2": "value3", "_ccond": "?test1 && ?test2" }  }
        /// { "key2": { "value3": "value4", "value4": "value5", "_ccond": "key1.fail() and key1.value2.fail()" }  }
        /// { "key3": { "value5": "value6", "value6": "value7", "_ccond": "2 == ?test1 && !?test2 || !(?test3 && !?test4)" }  }
        /// { "key4": { "value7": "value8", "value8": "value9", "_ccond": "key1.value1 == value2 and not key2.value3() or key3.value4 == value5" }  }
        /// </code>  
        /// </example>
        /// </br>
        /// Note: variables {{version}} and {{content-md5}} are reserved to request the latest version of an object or an md5 hash of the requested object value and can be used in conditions as well
        /// </param>
        /// <returns>The data at the requested location which will have been merged with the request</returns>
        Dictionary<string, object> SetKeyValue(string controlplane, string key, object data, string conditions = null, Newtonsoft.Json.Linq.MergeArrayHandling mergeArrayHandling = Newtonsoft.Json.Linq.MergeArrayHandling.Merge);

        /// <summary>
        /// Sets a value at a given key. It will attempt to merge existing data at the destination with the data provided
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="key">Key name as a file system style concept i.e.; /config/rds/</param>
        /// <param name="data">Hkmv hierarchical key multi value object containing the key / value pairs to add / remove / edit at the destination key</param>
        /// <param name="mergeArrayHandling">How arrays should be merged</param>
        /// <param name="conditions">
        /// A set of "_ccond": "[expression]" which allows the ability to define the conditions on the don't exist: ?someValue or fail or skip
        /// </br>
        /// <example>
        /// <code>
        /// { "key1": { "value1": "value2", "value2": "value3", "_ccond": "?test1 && ?test2" }  }
        /// { "key2": { "value3": "value4", "value4": "value5", "_ccond": "key1.fail() and key1.value2.fail()" }  }
        /// { "key3": { "value5": "value6", "value6": "value7", "_ccond": "2 == ?test1 && !?test2 || !(?test3 && !?test4)" }  }
        /// { "key4": { "value7": "value8", "value8": "value9", "_ccond": "key1.value1 == value2 and not key2.value3() or key3.value4 == value5" }  }
        /// </code>  
        /// </example>
        /// </br>
        /// Note: variables {{version}} and {{content-md5}} are reserved to request the latest version of an object or an md5 hash of the requested object value and can be used in conditions as well
        /// </param>
        /// <returns>The data at the requested location which will have been merged with the request</returns>
        T SetKeyValue<T>(string key, object data, string conditions = null, Newtonsoft.Json.Linq.MergeArrayHandling mergeArrayHandling = Newtonsoft.Json.Linq.MergeArrayHandling.Merge);

        /// <summary>
        /// Sets a value at a given key. It will attempt to merge existing data at the destination with the data provided
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">Key name as a file system style concept i.e.; /config/rds/</param>
        /// <param name="data">Hkmv hierarchical key multi value object containing the key / value pairs to add / remove / edit at the destination key</param>
        /// <param name="mergeArrayHandling">How arrays should be merged</param>
        /// <param name="conditions">
        /// A set of "_ccond": "[expression]" which allows the ability to define the conditions on the don't exist: ?someValue or fail or skip
        /// </br>
        /// <example>
        /// <code>
        /// { "key1": { "value1": "value2", "value2": "value3", "_ccond": "?test1 && ?test2" }  }
        /// { "key2": { "value3": "value4", "value4": "value5", "_ccond": "key1.fail() and key1.value2.fail()" }  }
        /// { "key3": { "value5": "value6", "value6": "value7", "_ccond": "2 == ?test1 && !?test2 || !(?test3 && !?test4)" }  }
        /// { "key4": { "value7": "value8", "value8": "value9", "_ccond": "key1.value1 == value2 and not key2.value3() or key3.value4 == value5" }  }
        /// </code>  
        /// </example>
        /// </br>
        /// Note: variables {{version}} and {{content-md5}} are reserved to request the latest version of an object or an md5 hash of the requested object value and can be used in conditions as well
        /// </param>
        /// <returns>The data at the requested location which will have been merged with the request</returns>
        T SetKeyValue<T>(string controlplane, string key, object data, string conditions = null, Newtonsoft.Json.Linq.MergeArrayHandling mergeArrayHandling = Newtonsoft.Json.Linq.MergeArrayHandling.Merge);

        /// <summary>
        /// Sets a value at a given key. It will attempt to merge existing data at the destination with the data provided
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="key">Key name as a file system style concept i.e.; /config/rds/</param>
        /// <param name="data">Hkmv hierarchical key multi value object containing the key / value pairs to add / remove / edit at the destination key</param>
        /// <param name="mergeArrayHandling">How arrays should be merged</param>
        /// <param name="conditions">
        /// A set of "_ccond": "[expression]" which allows the ability to define the conditions on the don't exist: ?someValue or fail or skip
        /// </br>
        /// <example>
        /// <code>
        /// { "key1": { "value1": "value2", "value2": "value3", "_ccond": "?test1 && ?test2" }  }
        /// { "key2": { "value3": "value4", "value4": "value5", "_ccond": "key1.fail() and key1.value2.fail()" }  }
        /// { "key3": { "value5": "value6", "value6": "value7", "_ccond": "2 == ?test1 && !?test2 || !(?test3 && !?test4)" }  }
        /// { "key4": { "value7": "value8", "value8": "value9", "_ccond": "key1.value1 == value2 and not key2.value3() or key3.value4 == value5" }  }
        /// </code>  
        /// </example>
        /// </br>
        /// Note: variables {{version}} and {{content-md5}} are reserved to request the latest version of an object or an md5 hash of the requested object value and can be used in conditions as well
        /// </param>
        /// <returns>The data at the requested location which will have been merged with the request</returns>
        Task<T> SetKeyValueAsync<T>(string key, object data, string conditions = null, Newtonsoft.Json.Linq.MergeArrayHandling mergeArrayHandling = Newtonsoft.Json.Linq.MergeArrayHandling.Merge);

        /// <summary>
        /// Sets a value at a given key. It will attempt to merge existing data at the destination with the data provided
        /// </summary>
        /// <typeparam name="T">a custom type comprising of public fields with the same name as the key's value</typeparam>
        /// <param name="controlplane">the control plane</param>
        /// <param name="key">Key name as a file system style concept i.e.; /config/rds/</param>
        /// <param name="data">Hkmv hierarchical key multi value object containing the key / value pairs to add / remove / edit at the destination key</param>
        /// <param name="mergeArrayHandling">How arrays should be merged</param>
        /// <param name="conditions">
        /// A set of "_ccond": "[expression]" which allows the ability to define the conditions on the don't exist: ?someValue or fail or skip
        /// </br>
        /// <example>
        /// <code>
        /// { "key1": { "value1": "value2", "value2": "value3", "_ccond": "?test1 && ?test2" }  }
        /// { "key2": { "value3": "value4", "value4": "value5", "_ccond": "key1.fail() and key1.value2.fail()" }  }
        /// { "key3": { "value5": "value6", "value6": "value7", "_ccond": "2 == ?test1 && !?test2 || !(?test3 && !?test4)" }  }
        /// { "key4": { "value7": "value8", "value8": "value9", "_ccond": "key1.value1 == value2 and not key2.value3() or key3.value4 == value5" }  }
        /// </code>  
        /// </example>
        /// </br>
        /// Note: variables {{version}} and {{content-md5}} are reserved to request the latest version of an object or an md5 hash of the requested object value and can be used in conditions as well
        /// </param>
        /// <returns>The data at the requested location which will have been merged with the request</returns>
        Task<T> SetKeyValueAsync<T>(string controlplane, string key, object data, string conditions = null, Newtonsoft.Json.Linq.MergeArrayHandling mergeArrayHandling = Newtonsoft.Json.Linq.MergeArrayHandling.Merge);

        /// <summary>
        /// Deletes a key that match conditions
        /// </summary>
        /// <param name="key">the key to be deleted</param>
        /// <param name="recursive">if the key is a folder this flag indicates whether to recursively delete sub keys</param>
        /// <returns>The deleted key value pairs for the key that has been deleted</returns>
        Dictionary<string, object> DeleteKey(string key, bool recursive);

        /// <summary>
        /// Deletes multiple values from a column that matches the keyname
        /// </summary>
        /// <param name="key">A key name that matches the column as a file system style concept i.e.; /config/rds/ will match any sub folder or column name associated with the path</param>
        /// <param name="values">A collection of values to be removed from the given key</param>
        /// <returns>The deleted keys from the requested location</returns>
        Dictionary<string, object> DeleteKeyValues(string key, string[] values);

        /// <summary>
        /// Sets the customer alias email for a known tenant or customer id
        /// </summary>
        /// <param name="customerId">The tenant or customer id to set the alias for</param>
        /// <param name="alias">The alias email (username) to set</param>
        /// <returns>The alias set in the data store</returns>
        Task<string> SetCustomerAliasAsync(string customerId, string alias);

        /// <summary>
        /// Sets the customer alias email for a known tenant or customer id
        /// </summary>
        /// <param name="customerId">The tenant or customer id to set the alias for</param>
        /// <param name="alias">The alias email (username) to set</param>
        /// <returns>The alias set in the data store</returns>
        string SetCustomerAlias(string customerId, string alias);

        /// <summary>
        /// Gets the CWC Identity configuration URLs from the datastore
        /// </summary>
        /// <returns>A dictionary containing the CWC Identity configuration URLs</returns>
        Dictionary<string, object> GetCwcIdentity();

        /// <summary>
        /// Gets the customer service profile - an object containing the service status of the provided customer
        /// </summary>
        /// <param name="customerId">Id of the customer whose service profile is to be gotten</param>
        /// <returns>A representation of the service profile as I see it</returns>
        CustomerServiceProfile GetCustomerServiceProfile(string customerId);

        /// <summary>
        /// Sets the customer's service profile - an object containing the service status of the provided customer
        /// This is usually done by the XDCWC, recording the user's response to the legal agreement
        /// </summary>
        /// <param name="customerId">Id of the customer whose service profile is to be gotten</param>
        /// <param name="preApproved">if true means the service usage is pre-approved, by signing the PEA, until the date the PEA was signed. if false, or not included, do not pre-approve service until decided by user</param>
        /// <returns>A representation of the service profile as I see it</returns>
        CustomerServiceProfile SetCustomerServiceProfile(string customerId, bool preApproved);

        /// <summary>
        /// Gets the customer edition for this cwc
        /// </summary>
        string GetEdition();

        /// <summary>
        /// Gets the customer edition
        /// </summary>
        /// <param name="customerId">Id of the customer</param>
        string GetEdition(string customerId);

        /// <summary>
        /// Gets the Customer's status in service, asynchronously
        /// </summary>
        /// <param name="customerId">the customer's id</param>
        /// <returns>A simple object aggregating data associated with the customer's status in service</returns>
        Task<CustomerServiceProfile> GetCustomerServiceProfileAsync(string customerId);

        /// <summary>
        /// Sets the status in service of the provided customer, asynchronously
        /// </summary>
        /// <param name="customerId">the customer's id</param>
        /// <param name="preApproved">if true means the service usage is pre-approved, by signing the PEA, until the date the PEA was signed. if false, or not included, do not pre-approve service until decided by user</param>
        /// <returns>A simple object aggregating data associated with the customer's status in service</returns>
        Task<CustomerServiceProfile> SetCustomerServiceProfileAsync(string customerId, bool preApproved);

        /// <summary>
        /// Gets the customer edition for this cwc
        /// </summary>
        Task<string> GetEditionAsync();

        /// <summary>
        /// Gets the customer edition
        /// </summary>
        /// <param name="customerId">Id of the customer</param>
        Task<string> GetEditionAsync(string customerId);

        /// <summary>
        /// Get Feature State for current user
        /// </summary>
        Dictionary<string, string> GetFeature(string feature);

        /// <summary>
        /// Get Feature State for current user
        /// </summary>
        Task<Dictionary<string, string>> GetFeatureAsync(string feature);

        /// <summary>
        /// Get Features State for current user
        /// </summary>
        Dictionary<string, Dictionary<string, string>> GetFeatures();

        /// <summary>
        /// Per-customer form of GetFeatures. It returns the same nested dictionary shape, so
        /// callers can treat the results of GetFeatures, GetFeaturesForCust and
        /// GetFeaturesForControlPlane the same way. The customerId is passed explicitly here
        /// instead of coming from the client's own scope.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> GetFeaturesForCust(string customerId);

        /// <summary>
        /// Task-returning counterpart of GetFeaturesForCust. It must take the same customerId and
        /// return the same nested shape as the synchronous form.
        /// </summary>
        Task<Dictionary<string, Dictionary<string, string>>> GetFeaturesForCustAsync(string customerId);

        /// <summary>
        /// Async counterpart of SetFeatureForCustomer, and it returns the same
        /// Dictionary&lt;string, string&gt; shape, so keep both parameter lists identical. This
        /// contract has no Task-returning counterpart for SetFeatureForControlPlane or
        /// SetFeatureForEdition.
        /// </summary>
        Task<Dictionary<string, string>> SetFeatureForCustomerAsync(string customerId, string feature, Dictionary<string, string> data);
        /// <summary>
        /// Gets Feature state for control plane level
        /// </summary>
        Dictionary<string, Dictionary<string, string>> GetFeaturesForControlPlane(string edition = null);

        /// <summary>
        /// Sets the customer to mutli-channel "canary"
        /// </summary>
        /// <param name="customerId">An existing customerId</param>
        /// <param name="status">Whether this feature is ON or OFF</param>
        /// <returns>An updated hierarchical data multi value object reflecting the canary feature switch status of the customer</returns>
        Dictionary<string, string> SetCanaryOptionForCustomer(string customerId, DataStoreClient.Status status);

        /// <summary>
        /// Sets the valid settings of a feature at the control plane level synchronously
        /// </summary>
        /// <param name="feature">the feature to set</param>
        /// <param name="data">the data to set for the feature</param>
        /// <returns>The recently created HierarchicalKeyMultiValue from dataStore expressed as a dictionary</returns>
        Dictionary<string, string> SetFeatureForControlPlane(string feature, Dictionary<string, string> data);

        /// <summary>
        /// Sets the valid settings of a feature at the edition level synchronously
        /// </summary>
        /// <param name="edition">the edition to override</param>
        /// <param name="feature">the feature to set</param>
        /// <param name="data">the data to set for the feature</param>
        /// <returns>The recently created HierarchicalKeyMultiValue from dataStore expressed as a dictionary</returns>
        Dictionary<string, string> SetFeatureForEdition(string edition, string feature, Dictionary<string, string> data);

        /// <summary>
        /// Sets the valid settings of a feature at the customer level synchronously
        /// </summary>
        /// <param name="customerId">the customer's tenant or id</param>
        /// <param name="feature">the feature to set</param>
        /// <param name="data">the data to set for the feature</param>
        /// <returns>The recently created HierarchicalKeyMultiValue from dataStore expressed as a dictionary</returns>
        Dictionary<string, string> SetFeatureForCustomer(string customerId, string feature, Dictionary<string, string> data);

        /// <summary>
        /// Update the edition for a customer - use with caution!!
        /// </summary>
        /// <param name="customerId">the customer's id</param>
        /// <param name="edition">the new edition to be associated with the customer</param>
        /// <returns>The newly updated edition from the data store</returns>
        string SetEdition(string customerId, string edition);

        /// <summary>
        /// Creates a new virtual site Id, associates it to an existing customer
        /// </summary>
        /// <returns>The newly created virtual site id</returns>
        Guid CreateVirtualSiteId(string customerId, string edition, Guid? virtualSiteId = default(Guid?));

        /// <summary>
        /// Deletes a virtual site id from the datastore
        /// </summary>
        /// <returns>A hierarchical key multi value object representing the result of deleting the virtual site id</returns>
        HierarchicalKeyMultiValue DeleteVirtualSiteId(string customerId, Guid virtualSiteId);

        /// <summary>
        /// Gets a collection of virtual site ids for a given customer
        /// RETURNS IDictionary<Guid, string> - (Guid = VirtualSiteId, string= Assigned Edition)
        /// </summary>
        /// <returns>The virtual site ids for a given customer</returns>
        IDictionary<Guid, string> GetVirtualSiteIds(string customerId);

        /// <summary>
        /// Gets a collection of virtual site ids for a given customer
        /// RETURNS IDictionary<Guid, string> - (Guid = VirtualSiteId, string= Assigned Edition) 
        /// </summary>
        /// <returns>The virtual site ids for a given customer</returns>
        Task<IDictionary<Guid, string>> GetVirtualSiteIdsAsync(string customerId);

        /// <summary>
        /// Gets the edition assigned to a given virtual site
        /// </summary>
        /// <returns>The assigned edition to a virtual site</returns>
        string GetVirtualSiteIdEdition(string customerId, Guid virtualSiteId);

        /// <summary>
        /// Gets web socket configuration synchronously
        /// </summary>
        Dictionary<string, string> GetWebSocket();

        /// <summary>
        /// Gets NetScaler Gateway Service configuration synchronously
        /// </summary>
        Dictionary<string, string> GetNetScalerGatewayService();

        /// <summary>
        /// Gets Storefront State configuration synchronously
        /// </summary>
        Dictionary<string, string> GetStorefrontState();

        /// <summary>
        /// Gets web socket configuration
        /// </summary>
        Task<Dictionary<string, string>> GetWebSocketAsync();

        /// <summary>
        /// Gets NetScaler Gateway Service configuration
        /// </summary>
        Task<Dictionary<string, string>> GetNetScalerGatewayServiceAsync();

        /// <summary>
        /// Gets Storefront State configuration
        /// </summary>
        Task<Dictionary<string, string>> GetStorefrontStateAsync();

        /// <summary>
        /// Gets the settings for a feature
        /// </summary>
        Dictionary<string, string> GetFeatureSettings(string feature);

        /// <summary>
        /// Synchronously gets the netscaler gateway configuration
        /// </summary>
        NetscalerGatewayConfiguration GetNetScalerGateway();

        /// <summary>
        /// Legacy request to get studio settings synchronously
        /// </summary>
        Dictionary<string, string> GetStudioUser();

        /// <summary>
        /// Legacy request to get customer data that previously indicated when a user is full admin
        /// </summary>
        Dictionary<string, string> GetFullAdmin();

        /// <summary>
        /// Returns an XdState object containing data useful for referral
        /// </summary>
        XdState GetXdState();

        /// <summary>
        /// Returns an XdState object containing data useful for referral based on given field names
        /// </summary>
        XdState GetXdState(string[] fields);

        /// <summary>
        /// Returns an XdState object containing data useful for referral based on a given customerId and given field names
        /// </summary>
        XdState GetXdState(string customerId, string[] fields = null);

        /// <summary>
        /// Returns an XdState object containing data useful for referral asynchronously
        /// </summary>
        Task<XdState> GetXdStateAsync();

        /// <summary>
        /// Returns an XdState object containing data useful for referral for given field names asynchronously
        /// </summary>
        Task<XdState> GetXdStateAsync(string[] fields);

        /// <summary>
        /// Returns an XdState object containing data useful for referral based on a given customerId and given field names asynchronously
        /// </summary>
        Task<XdState> GetXdStateAsync(string customerId, string[] fields = null);

        /// <summary>
        /// Persist an XdState object asynchronously
        /// </summary>
        Task<XdState> SetXdStateAsync(XdState data);

        /// <summary>
        /// Persist an XdState object asynchronously for a known customer
        /// </summary>
        Task<XdState> SetXdStateAsync(string customerId, XdState data);

        /// <summary>
        /// Persist an XdState object
        /// </summary>
        XdState SetXdState(XdState data);

        /// <summary>
        /// Persist an XdState object based for a known customer
        /// </summary>
        XdState SetXdState(string customerId, XdState data);
    }
    /// <summary>
    /// Logging contract with four severity or purpose channels. Each takes a message and a params
    /// object[] of arguments.
    /// </summary>
    public interface ILogInstance
    {
        /// <summary>
        /// Marks entering or leaving a method. The args follow the message in the same way as the
        /// other channels.
        /// </summary>
        void TraceEntryExit(string traceMessage, params object[] args);
        /// <summary>
        /// General trace message. The message and args are handled the same way as the other
        /// channels.
        /// </summary>
        void TraceMsg(string traceMessage, params object[] args);
        /// <summary>
        /// Error channel. It has no Exception parameter, so exception details have to travel in the
        /// message or in args.
        /// </summary>
        void TraceErr(string traceMessage, params object[] args);
        /// <summary>
        /// Performance or timing channel. Like the others it takes only a message and args, so any
        /// timing figures have to be passed in through them.
        /// </summary>
        void TracePerformance(string traceMessage, params object[] args);
    }
}
