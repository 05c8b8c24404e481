using System;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.StoreServiceRecord.Web;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServicesClients.Discovery.RequestHandler;

namespace Obrotro.DeliveryServicesClients.Discovery
{
    public class DiscoveryClient
    {
        #region Constructors

        /// <summary>
        /// Creates a new discovery client using the default HTTP request handler
        /// </summary>
        public DiscoveryClient()
        {
            RequestHandler = new DiscoveryHttpRequestHandler();
        }

        /// <summary>
        /// Constructor which takes the request handler as a parameter. Used to provide custom 
        /// low-level request handling.  
        /// </summary>
        /// <param name="customRequestHandler">Custom request handler</param>
        public DiscoveryClient(IDiscoveryRequestHandler customRequestHandler)
        {
            // The handler is stored as given; GetDocument dereferences it without a null check.
            RequestHandler = customRequestHandler;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Object used to handle all the HTTP/HTTPS requests
        /// </summary>
        private IDiscoveryRequestHandler RequestHandler { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the service record for the given URL
        /// </summary>
        /// <param name="url">Frontend eg: http://servername/Obrotro/roaming/discovery</param>
        /// <returns></returns>
        public DiscoveryDocument GetDocument(string url)
        {
            // The handler supplies the raw document text; parsing is the same whichever handler is
            // in use.
            var responseWrapper = RequestHandler.GetDocument(url);
            return DiscoveryDocumentParser.Parse(responseWrapper.Contents);
        }

        #endregion
    }

    /// <summary>
    /// Any member can be null when its element is absent from the discovery document.
    /// </summary>
    public class DiscoveryDocument
    {
        /// <summary>
        /// Authentication endpoints
        /// </summary>
        public string AuthEndpoints { get; set; }

        /// <summary>
        /// Store Endpoints
        /// </summary>
        public string StoreEndpoints { get; set; }

        /// <summary>
        /// Service record
        /// </summary>
        public XmlDocument ServiceRecord { get; set; }
    }

    /// <summary>
    /// Class to handle the conversion between
    /// a discovery document and an object representing
    /// a discovery document. 
    /// </summary>
    public class DiscoveryDocumentParser
    {
        #region Private Constants

        private const string ServiceRecordNamespace = "http://www.obrotro.com/ServiceRecord";

        #endregion

        #region Static Methods

        /// <summary>
        /// Parses a discovery document and returns an object that represents the
        /// service record
        /// </summary>
        /// <param name="dDocString">Discovery document contents</param>
        /// <returns>Service record object</returns>
        public static DiscoveryDocument Parse(string dDocString)
        {
            var xmlDocument = new XmlDocument();
            // Clearing the resolver stops external DTDs and entities from being fetched while the
            // document loads.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(dDocString);
            var nsMgr = new XmlNamespaceManager(xmlDocument.NameTable);
            // The "sr" prefix is local to these XPath queries and matches any prefix the document
            // binds to the same namespace URI.
            nsMgr.AddNamespace("sr", ServiceRecordNamespace);
            string authEndPoints = null;
            // A missing element leaves the endpoint null rather than throwing; only the first
            // match is read.
            var authEndPointsNode = xmlDocument.SelectSingleNode("/sr:Discovery/sr:AuthEnd-point", nsMgr);
            if (authEndPointsNode != null)
            {
                authEndPoints = authEndPointsNode.InnerText;
            }

            string storeEndPoints = null;
            var storeEndPointsNode = xmlDocument.SelectSingleNode("/sr:Discovery/sr:End-point", nsMgr);
            if (storeEndPointsNode != null)
            {
                storeEndPoints = storeEndPointsNode.InnerText;
            }

            XmlDocument serviceRecordNoAuth = null;
            // Only the Services element is copied, so the endpoint elements never appear in the
            // returned service record.
            var rawServiceRecord = xmlDocument.SelectSingleNode("/sr:Discovery/sr:Services", nsMgr);
            if (rawServiceRecord != null)
            {
                serviceRecordNoAuth = new XmlDocument();
                XmlDeclaration xmldecl = null;
                // The service record copy keeps the source declaration's version, encoding and
                // standalone values. LoadXml throws on empty input, so FirstChild is not null
                // here.
                if (xmlDocument.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                {
                    xmldecl = xmlDocument.FirstChild as XmlDeclaration;
                }
                if (xmldecl != null)
                {
                    var emptyDecl = serviceRecordNoAuth.CreateXmlDeclaration(xmldecl.Version, xmldecl.Encoding, xmldecl.Standalone);
                    // The new document has no element yet, so DocumentElement is null and
                    // InsertBefore appends the declaration, keeping it ahead of the root.
                    serviceRecordNoAuth.InsertBefore(emptyDecl, serviceRecordNoAuth.DocumentElement);
                }
                // ImportNode with deep set copies the whole Services subtree, which becomes the
                // root element of a standalone document.
                serviceRecordNoAuth.AppendChild(serviceRecordNoAuth.ImportNode(rawServiceRecord, true));
            }


            return new DiscoveryDocument()
            {
                AuthEndpoints = authEndPoints,
                StoreEndpoints = storeEndPoints,
                ServiceRecord = serviceRecordNoAuth
            };
        }

        #endregion
    }
}
