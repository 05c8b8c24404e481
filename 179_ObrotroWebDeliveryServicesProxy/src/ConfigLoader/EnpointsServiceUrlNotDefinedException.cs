/*
 * Thrown unwrapped when, after the discovery step, no store endpoints URL is set, either
 * configured or discovered.
 */
using System;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
	 public class EnpointsServiceUrlNotDefinedException : Exception
    {
        public EnpointsServiceUrlNotDefinedException()
            : base("There was no endpoints service defined.")
        { }
    }
} 
