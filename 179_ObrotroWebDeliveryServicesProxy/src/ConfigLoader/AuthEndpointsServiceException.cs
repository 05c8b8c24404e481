/*
 * Wraps any failure while listing auth endpoints, keeping the cause as the inner exception.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
	public class AuthEndpointsServiceException : Exception
    {
        public AuthEndpointsServiceException(Exception ex)
            : base("An error occurred while contacting the Auth Endpoints service", ex)
        { }
    }
} 
