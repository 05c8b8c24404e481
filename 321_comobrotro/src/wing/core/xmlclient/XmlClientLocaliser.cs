using System;
using System.Resources;

using Private.Properties;

namespace com.obrotro.wing.core.xmlclient
{
	/// <summary>
	/// Generates localised strings via resources
	/// </summary>
	public static class XmlClientLocaliser
	{
		/// <summary>
		/// Default resource manager
		/// </summary>
		static readonly ResourceManager resourcesManager;

		/// <summary>
		/// Initialises static members
		/// </summary>
		static XmlClientLocaliser()
		{
			// Resources are looked up by this base name in the assembly holding
			// XmlClientResources, so renaming the resource file breaks lookups.
			resourcesManager = new ResourceManager("Private.Properties.XmlClientResources", 
				typeof(XmlClientResources).Assembly);
		}

		/// <summary>
		/// Retrieves a localised string by name
		/// </summary>
		[Obsolete("Use type-safe methods if possible")]
		public static string GetString(string name)
		{
			// Returns null when no resource has that name.
			return resourcesManager.GetString(name);
		}

		/// <summary>
		/// The unexpected closed connection message.
		/// </summary>
		/// <returns>
		/// The unexpected closed connection message.
		/// </returns>
		public static string GetUnexpectedClosedConnectionMessage()
		{
			return XmlClientResources.CtxTransactionTransport_UnexpectedClosedConnection;
		}

		/// <summary>
		/// The sta invalid address message.
		/// </summary>
		/// <param name="staUrl">
		/// The sta url.
		/// </param>
		/// <param name="staFailMessage">
		/// The sta fail message.
		/// </param>
		/// <returns>
		/// The sta invalid address message.
		/// </returns>
		public static string GetInvalidStaAddressMessage(string staUrl, string staFailMessage)
		{
			// Fills the resource's first two placeholders with the URL and failure message, in
			// that order.
			return string.Format(XmlClientResources.STAClientImpl_InvalidSTAAddress, staUrl, staFailMessage);
		}

		/// <summary>
		/// The sta v 4 tickets not supported message.
		/// </summary>
		/// <param name="staUrl">
		/// The sta url.
		/// </param>
		/// <returns>
		/// The sta v 4 tickets not supported message.
		/// </returns>
		public static string GetStaV4TicketsNotSupportedMessage(string staUrl)
		{
			return string.Format(XmlClientResources.STAClientImpl_V4TicketsNotSupported, staUrl);
		}

		/// <summary>
		/// The sta bad ticket message.
		/// </summary>
		/// <param name="staUrl">
		/// The sta url.
		/// </param>
		/// <param name="staFailMessage">
		/// The sta fail message.
		/// </param>
		/// <param name="ticketType">
		/// The ticket type.
		/// </param>
		/// <param name="transactionTicketType">
		/// The transaction ticket type.
		/// </param>
		/// <param name="authorityType">
		/// The authority type.
		/// </param>
		/// <param name="transactionAuthorityType">
		/// The transaction authority type.
		/// </param>
		/// <returns>
		/// The sta bad ticket message.
		/// </returns>
		public static string GetStaBadTicketMessage(string staUrl, string staFailMessage, string ticketType, string transactionTicketType, string authorityType, string transactionAuthorityType)
		{
			// Arguments fill placeholders 0 to 5 in the order listed; the resource text decides
			// which are shown.
			return string.Format(
				XmlClientResources.STAClientImpl_BadTicket,
				staUrl,
				staFailMessage,
				ticketType,
				transactionTicketType,
				authorityType,
				transactionAuthorityType);
		}

		/// <summary>
		/// The sta failed message.
		/// </summary>
		/// <returns>
		/// The sta failed message.
		/// </returns>
		public static string GetStaFailedMessage()
		{
			return XmlClientResources.STAClientImpl_STAFailed;
		}

		/// <summary>
		/// The pooled socket destroyed.
		/// </summary>
		/// <returns>
		/// The pooled socket destroyed.
		/// </returns>
		public static string GetPooledSocketDestroyedMessage()
		{
			return XmlClientResources.ObrotroHttpStream_PooledSocketDestroyed;
		}

		/// <summary>
		/// Erro message for all STAs failing
		/// </summary>
		/// <returns>
		/// Erro message for all STAs failing
		/// </returns>
		public static string GetAllStasFailedMessage()
		{
			// Returns the format text unformatted; any placeholder in it stays literal.
			return XmlClientResources.STAClientImpl_AllSTAsFailed;
		}

		/// <summary>
		/// Erro message for all STAs failing indicator which URLs failed
		/// </summary>
		/// <returns>
		/// Erro message for all STAs failing
		/// </returns>
		public static string GetAllStasFailedMessage(string[] staUrls)
		{
			// A null array formats as an empty list; entries are joined as "a, b".
			var urls = staUrls == null ? string.Empty : string.Join(", ", staUrls);
			return string.Format(XmlClientResources.STAClientImpl_AllSTAsFailed, urls);
		}

		/// <summary>
		/// The sta client impl bad ticket.
		/// </summary>
		/// <param name="requestUrl">
		/// The request url.
		/// </param>
		/// <param name="failMessage">
		/// The fail message.
		/// </param>
		/// <param name="ticketType">
		/// The ticket type.
		/// </param>
		/// <param name="transactionTicketType">
		/// The transaction ticket type.
		/// </param>
		/// <param name="authorityType">
		/// The authority type.
		/// </param>
		/// <param name="transactionAuthorityType">
		/// The transaction authority type.
		/// </param>
		/// <returns>
		/// The sta client impl bad ticket.
		/// </returns>
		public static string GetStaClientImplBadTicketMessage(
			string requestUrl, 
			string failMessage, 
			string ticketType, 
			string transactionTicketType, 
			string authorityType, 
			string transactionAuthorityType)
		{
			// Unlike GetStaBadTicketMessage, requestUrl is not passed, so failMessage fills
			// placeholder 0 and every later argument moves down one.
			return string.Format(
				XmlClientResources.STAClientImpl_BadTicket, failMessage, ticketType, transactionTicketType, authorityType, transactionAuthorityType);
		}
	}
}
