/*
 * Configuration section that carries only a required routeTable child element, exposed as
 * RouteTable, so the section can be handed to code that takes an IRouteTableElementProvider.
 */
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    internal class ExplicitJsonRouteSection : ConfigurationSection, IRouteTableElementProvider
	{
        private const string RouteTableAttribute = @"routeTable";

        [ConfigurationProperty(RouteTableAttribute, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            // Reads as null if the stored value is not a RouteTableElement.
            get { return this[RouteTableAttribute] as RouteTableElement; }
            set { this[RouteTableAttribute] = value; }
        }

    }
}
