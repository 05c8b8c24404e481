using System.Linq;
using Newtonsoft.Json;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Obrotro.RalveVan.Cloud.Profiles;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using RestSharp;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        /// Definition of Status to indicate the customer's status of CEIP
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Indicates that a customer is in testing stage of CEIP
            /// </summary>
            Testing = -2,
            /// <summary>
            /// Indicates that the customer has opted in
            /// </summary>
            Optin = -1,
            /// <summary>
            /// Indicates that the customer is in Default state of CEIP
            /// </summary>
            Default = 0,
            /// <summary>
            /// Indicates that the customer has opted out
            /// </summary>
            Optout = 1
        }

        /// <summary>
        /// Enumeration to uniquely identify value of state and exclude values for a given context and Key.
        /// </summary>
        public enum stateOperation
        {
            /// <summary>
            /// To include new value in list of state values.
            /// </summary>
            include,

            /// <summary>
            /// To exclude a value from list of state values.
            /// </summary>
            exclude,
        };

    }

    #region CUSTOMER SERVICE PROFILE

    /// <summary>
    ///     Customer service profile data used by the DataStore CSP API
    /// </summary>
    public sealed class CustomerServiceProfile
    {
        /// <summary>
        /// Properties of ChangeStatusRequest method with Setter and Getter for CustomerServiceProfile
        /// </summary>
        public bool PreApproved { get; set; }
    }

    #endregion
}
