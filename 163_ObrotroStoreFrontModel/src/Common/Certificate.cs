using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

// ReSharper disable CheckNamespace
// ReSharper enable once CheckNamespace
namespace Obrotro.StoreFront.Model.Common
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// collection of certificates
    /// </summary>
    /// <remarks>This is a derived class from List&lt;Certificate&gt; to enable the use of the IConfigObject. 
    /// In Generics Collection List&lt;T&gt; is from System.Collections.Generic, but this class is from Obrotro.StoreFrontConfiguration. 
    /// This enables using the generic class with IConfigManagement and the Var/Map/Populate/Save Configuration framework. 
    /// Specifically the ConfigObjectManager will find this class if you set it to a property in your service object.<br/>
    /// Example:
    /// <code>
    /// YourServiceClass
    /// YourcolletionProp var = YourServiceClass.YourCollectionProp;
    /// </code>
    /// attaches it to the ConfigObjectManager which will then populate it from the configuration files of your service. 
    /// YourcolletionProp will be populated with a list of whatever type you are collecting.  
    /// </remarks>
    /// <seealso cref="Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject" />
    public class Certificates : List<Certificate>, IConfigObject
    {
        #region Methods

        /// <summary>
        /// Make a shallow clone
        /// </summary>
        /// <returns>the new cloned Certificates collection</returns>
        public Certificates Clone()
        {
            // Each certificate is cloned, so changing an entry of the copy leaves the original
            // untouched.
            var clonedCertificates = new Certificates();
            ForEach(cert => clonedCertificates.Add(cert.Clone()));            
            return clonedCertificates;
        }

        #endregion
    }

    /// <summary>
    /// collection of HMAC Tokens
    /// </summary>
    /// <remarks>This is a derived class from List&lt;Hmac&gt; to enable the use of the IConfigObject. 
    /// In Generics Collection List&lt;T&gt; is from System.Collections.Generic, but this class is from Obrotro.StoreFrontConfiguration. 
    /// This enables using the generic class with IConfigManagement and the Var/Map/Populate/Save Configuration framework. 
    /// Specifically the ConfigObjectManager will find this class if you set it to a property in your service object.<br/>
    /// Example:
    /// <code>
    /// YourServiceClass
    /// YourcolletionProp var = YourServiceClass.YourCollectionProp;
    /// </code>
    /// attaches it to the ConfigObjectManager which will then populate it from the configuration files of your service. 
    /// YourcolletionProp will be populated with a list of whatever type you are collecting.  
    /// </remarks>
    /// <seealso cref="Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject" />
    public class Hmacs : List<Hmac>, IConfigObject
    {
        #region Methods

        /// <summary>
        /// Make a shallow clone
        /// </summary>
        /// <returns>the new cloned Hmacs collection</returns>
        public Hmacs Clone()
        {
            // Each Hmac is cloned, so the copy and the original share no entries.
            var clonedHmacs = new Hmacs();
            ForEach(hmac => clonedHmacs.Add(hmac.Clone()));
            return clonedHmacs;
        }

        #endregion
    }



    /// <summary>
    /// class contain certificate related information for a site.
    /// </summary>
    public class Certificate
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; private set; }

        /// <summary>
        /// Gets or sets the thumbprint.
        /// </summary>
        /// <value>
        /// The thumbprint.
        /// </value>
        public string Thumbprint { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Certificate"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public Certificate(string id)
        {
            // Id can only be set here. Clone keeps it, and the certificate is looked up by it.
            Id = id;
        }

        #region Methods
        /// <summary>
        /// Deep clone the Certificate
        /// </summary>
        /// <returns>cloned certificate</returns>
        public Certificate Clone()
        {
            return new Certificate(Id) { Thumbprint = Thumbprint };
        }

        /// <summary>
        /// return the ToString for this cert
        /// </summary>
        /// <returns>thumbprint</returns>
        public override string ToString()
        {
            // Null until Thumbprint is set.
            return Thumbprint;
        }
        #endregion
    }

    /// <summary>
    /// Name can only be set by the constructor; Key can be changed later.
    /// </summary>
    public class Hmac
    {
        /// <summary>
        /// the name used for serialization.
        /// </summary>
        public string Name { get; private set; }

        public string Key { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Hmac"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public Hmac(string name)
        {
            Name = name;
        }

        #region Methods
        /// <summary>
        /// Deep clone the Hmac
        /// </summary>
        /// <returns>cloned Hmac</returns>
        public Hmac Clone()
        {
            return new Hmac(Name) { Key = Key };
        }

        /// <summary>
        /// return the ToString for this Hmac
        /// </summary>
        /// <returns>name and key</returns>
        public override string ToString()
        {
            // Gives "name:key", for example Name "a" and Key "b" give "a:b". The key appears in
            // full.
            return String.Format("{0}:{1}", Name, Key);
        }
        #endregion
    }
}
