/*
 * Thrown before any request is made when the auth endpoints service is null or its URL is empty.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
	 public class AuthEndpointsServiceUrlNotDefinedException : Exception
    {
        public AuthEndpointsServiceUrlNotDefinedException()
            : base("There was no authentication endpoints service definted.")
        { }
    }
} 
