/*
 * Wraps any failure while listing store endpoints or reading resource, session and data store
 * URLs.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
	public class EndpointsServiceException : Exception
    {
        public EndpointsServiceException(Exception ex)
            : base("An error occurred while contacting the Endpoints service", ex)
        { }
    }
} 
