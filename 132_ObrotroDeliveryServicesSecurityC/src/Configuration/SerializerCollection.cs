/*
 * Turns configured serializer elements into live ISerializer instances keyed by directory
 * attribute name. Each read of Serializers creates every type again through ObjectFactory, so each
 * caller gets its own instances.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    [ConfigurationCollection(typeof(SerializerElement))]
    public class SerializerCollection : ConfigurationElementCollection<string, SerializerElement>
    {
        public IDictionary<string, ISerializer> Serializers
        {
            get
            {
                var serializers = new Dictionary<string, ISerializer>(Count);
                foreach (SerializerElement element in this)
                {
                    ISerializer serializer = null;
                    // A construction error is traced with the type name and the exception. The
                    // serializer then stays null, so the single throw below handles it.
                    try
                    {
                        serializer = ObjectFactory.CreateObjectOfType(element.SerializerType) as ISerializer;
                    }
                    catch (Exception e)
                    {
                        DirectoryClaimTracer.Tracer.WriteError(
                            string.Format("Failed to create directory property serializer: {0}\r\nException was:\r\n{1}", element.SerializerType, e));
                    }

                    // A type that is created but does not implement ISerializer also arrives here
                    // as null and throws, with no trace entry. A repeated attribute name makes
                    // Dictionary.Add throw.
                    if (serializer != null)
                    {
                        serializers.Add(element.AttributeName, serializer);
                    }
                    else
                    {                        
                        throw new ConfigurationErrorsException(
                            string.Format(Resources.UnableToCreateSerializerFormat, element.SerializerType));
                    }
                }

                return serializers;
            }
        }
    }
}
