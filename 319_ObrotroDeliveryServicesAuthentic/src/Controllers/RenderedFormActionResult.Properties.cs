using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    public partial class RenderedFormActionResult
    {
        /// <summary>
        /// The form's XML is the content, in the forms protocol's content type and the encoding its
        /// declaration names; the language is the first requested culture that is available.
        /// </summary>
        private void SetProperties(XmlDocument xmlDocument, CultureInfo[] requestedLanguages, IEnumerable<CultureInfo> availableLanguages)
        {
            Content = xmlDocument.OuterXml;
            ContentType = ConversationEngine.FormsProtocolContentType;
            ContentEncoding = GetXmlContentEncoding(xmlDocument);

            var available = (availableLanguages ?? Enumerable.Empty<CultureInfo>()).ToList();
            ContentLanguage = (requestedLanguages ?? new CultureInfo[0]).FirstOrDefault(available.Contains);
        }
    }
}
