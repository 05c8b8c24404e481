/*
 * One domain entry in the domain selection collection. Its domain attribute is required and marked
 * as the key, which is how the collection tells entries apart.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	public class DomainSelectionElement : ConfigurationElement
	{
        public const string DomainAttribute = "domain";

        [ConfigurationProperty(DomainAttribute, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Domain
        {
            // A stored value that is not a string reads as null.
            get { return this[DomainAttribute] as string; }
            set { this[DomainAttribute] = value; }
        }
	}
}
