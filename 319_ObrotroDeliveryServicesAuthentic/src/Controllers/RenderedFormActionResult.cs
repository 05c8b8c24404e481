/*
 * Produces a ContentResult from a form's XML document, together with the languages the client
 * asked for and the languages available. The document comes either from a RenderedForm or is
 * supplied directly. Both constructors validate their input and then pass the document and
 * languages to SetProperties. On execution, ContentResult writes the content, and a
 * Content-Language header is added when a language is set. GetXmlContentEncoding derives the
 * response encoding from the document's XML declaration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Mime;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    public partial class RenderedFormActionResult : ContentResult
    {
        /// <summary>
        /// UTF-8 without a byte order mark. It is used whenever the XML declaration gives no usable
        /// encoding.
        /// </summary>
        public static readonly Encoding DefaultEncoding = new UTF8Encoding(false);

        public CultureInfo ContentLanguage { get; private set; }

        public RenderedFormActionResult(RenderedForm renderedForm, CultureInfo[] requestedLanguages, IEnumerable<CultureInfo> availableLanguages)
        {
            if (renderedForm == null)
            {
                throw new ArgumentNullException("renderedForm");
            }

            // A RenderedForm that carries no Form document is rejected as out of range, because
            // the argument itself is not null.
            if (renderedForm.Form == null)
            {
                throw new ArgumentOutOfRangeException("renderedForm");
            }

            SetProperties(renderedForm.Form, requestedLanguages, availableLanguages);
        }

        public RenderedFormActionResult(XmlDocument xmlDocument, CultureInfo[] requestedLanguages, IEnumerable<CultureInfo> availableLanguages)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            SetProperties(xmlDocument, requestedLanguages, availableLanguages);
        }

        public override void ExecuteResult(ControllerContext context)
        {
            base.ExecuteResult(context);

            // ContentLanguage has a private setter. While it is null, no Content-Language header
            // is written.
            if (ContentLanguage != null)
            {
                context.HttpContext.Response.AddHeader("Content-Language", ContentLanguage.Name);
            }
        }

        protected static Encoding GetXmlContentEncoding(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            if (!xmlDocument.HasChildNodes)
            {
                return DefaultEncoding;
            }

            // Only a declaration that is the very first node counts. A document that starts with a
            // comment or an element falls back to UTF-8.
            var xmlDeclaration = xmlDocument.FirstChild as XmlDeclaration;

            if (xmlDeclaration == null)
            {
                return DefaultEncoding;
            }

            var encoding = xmlDeclaration.Encoding;

            if (string.IsNullOrEmpty(encoding))
            {
                // utf-8 by default for xml document
                // http://www.w3.org/TR/REC-xml/#NT-EncodingDecl
                return DefaultEncoding;
            }

            // An encoding name that .NET does not recognise makes GetEncoding throw
            // ArgumentException, and that case also falls back to UTF-8.
            try
            {
                return System.Text.Encoding.GetEncoding(encoding);
            }
            catch (ArgumentException)
            {
                // not supported
                return DefaultEncoding;
            }
        }
    }
}
