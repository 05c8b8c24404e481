/*
 * Describes a Windows service endpoint as a URI, an optional transfer mode and nested
 * authentication and authorization settings. The constructor creates both nested settings empty,
 * so callers can fill them in without null checks.
 */
using System;
using System.ServiceModel;

using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing the configuration of a StoreFront Windows Service end-point
    /// </summary>
    public class Endpoint : IConfigObject
    {
        public Uri Uri { get; set; }

        public TransferMode? TransferMode { get; set; }

        public Authentication Authentication { get; set; }

        public Authorization Authorization { get; set; }

        public Endpoint()
        {
            Authentication = new Authentication();
            Authorization = new Authorization();
        }

        /// <summary>
        /// Authentication and Authorization are deep-copied through their own Clone methods. The
        /// Uri is shared by reference.
        /// </summary>
        public Endpoint Clone()
        {
            var endpointClone = new Endpoint()
                                    {
                                        Authorization = Authorization.Clone(),
                                        TransferMode = TransferMode,
                                        Uri = Uri,
                                        Authentication = Authentication.Clone(),
                                    };

            return endpointClone;
        }
    }
}
