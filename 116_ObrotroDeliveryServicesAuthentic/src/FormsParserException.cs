/*
 * Exception that FormsParser throws when a response lacks required protocol elements.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Parser
{
    using System;

    public class FormsParserException : Exception
    {
        public FormsParserException(string message) : base(message)
        {
        }
    }
}
