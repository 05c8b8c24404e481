using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.Web.JsonDataContract
{
    /// <summary>
    /// Type of extra info for resources in Dto
    /// Resources endpoint v1 by default would not return any extra info. Values: Default or Full
    /// </summary>
    public enum ResourceDetails
    {
        /// <summary>
        /// Default is the first member and so has the underlying value zero, which is also the
        /// value of an unset ResourceDetails; a client that sends no detail level gets the same
        /// result as one that asks for Default.
        /// </summary>
        Default,
        /// <summary>
        /// Full sits after Default, so reordering the members or assigning explicit values would
        /// change which one an uninitialised value means.
        /// </summary>
        Full,
        /// <summary>
        /// The name the store proxy checks for detailed data; it stands for Full, so a client
        /// that asks for Full gets the icons and other extra info.
        /// </summary>
        Icons = Full
    }

    /// <summary>
    /// Class that gets mapped to the request parameters in the json request
    /// </summary>
    [DataContract]
    public class ResourcesRequestParamsDto
    {
        /// <summary>
        /// Format of response
        /// </summary>
        [DataMember(Name = "format")]
        public string Format { get; set; }

        /// <summary>
        /// List of fields that the client needs in the json response
        /// </summary>
        [DataMember(Name = "resourceDetails")]
        public List<ResourceDetails> ResourceDetails { get; set; }
    }
}
