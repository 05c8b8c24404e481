using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using com.obrotro.authentication;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.wing.config;
using com.obrotro.wing.core.xmlclient.transactions.sta;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;

using com.obrotro.wing.util.serviceselector;

namespace com.obrotro.wing.core.xmlclient
{
	/// <summary>
	/// STAClient Implementation
	/// </summary>
	public class STAClientImpl : IStaClient
	{
		/// <summary>
		/// Separates the fields of the combined ticket; a built ticket also starts with it, so the
		/// first field follows a leading separator.
		/// </summary>
		private const string TICKET_SEPARATOR = ";";
		/// <summary>
		/// Version tag requested and expected for single-address tickets, and the only authority id
		/// type ever accepted.
		/// </summary>
		private const string STA_VERSION1 = "STA-v1";
		/// <summary>
		/// Version tag for tickets carrying a set of named addresses; requested only while
		/// v4TicketCapable is still true.
		/// </summary>
		private const string STA_VERSION4 = "STA-v4";
		public static readonly string VALUENAME_UDP_ICA_ADDRESS = "UdpICAAddress";
		public static readonly string VALUENAME_UDP_CGP_ADDRESS = "UdpCGPAddress";
		public static readonly string VALUENAME_UDP_HTML_ADDRESS = "UdpHTMLAddress";
		public static readonly string VALUENAME_UDP_DTLS_ADDRESS = "UdpDTLSAddress";

		private const string PROTOCOL = "ICA";
		private const string ANONYMOUS = "Anonymous";
		private const string VALUENAME_ICA_ADDRESS = "ICAAddress";
		private const string VALUENAME_CGP_ADDRESS = "CGPAddress";
		private const string VALUENAME_SSLRELAY_ADDRESS = "SSLRelayAddress";
		private const string VALUENAME_XDATA = "XData";
		private const string VALUENAME_REFRESHABLE = "Refreshable";
		private readonly IOConfig ioconfig;
		private readonly STAGroup staGroup;
		private readonly ServicePool<STAElement> servicePool;

		// At start assume clients support v4 tickets.  Drop using them if we 
		// talk to an old STA.
		private bool v4TicketCapable;

		/// <summary>
		/// Only these schemes turn into transactions; any other scheme is rejected as a malformed
		/// address before contacting the STA.
		/// </summary>
		private static readonly List<string> allowedStaSchemes =
		   new List<string> { Uri.UriSchemeHttp, Uri.UriSchemeHttps, "ssl" };
		public STAClientImpl(IOConfig ioconfig, STAGroup staGroup)
		{
			if (ioconfig == null)
			{
				throw new ArgumentNullException("ioconfig");
			}

			if (staGroup == null)
			{
				throw new ArgumentNullException("staGroup");
			}

			// With load balancing each request rotates through the STAs; without it the configured
			// order decides which STA is tried first.
			var selectorType = staGroup.UseLoadBalancing
									? ServiceSelectorType.LoadBalancer
									: ServiceSelectorType.Failover;
			servicePool = new ServicePool<STAElement>(selectorType, staGroup.StaURLs.ToList(),
																staGroup.BypassDuration);

			this.ioconfig = ioconfig;
			this.staGroup = staGroup;

			// Starts optimistic and is only ever cleared, on the first STA that rejects a v4
			// request as a bad request; it stays false for the life of this instance.
			v4TicketCapable = true;
		}


		/// <summary>
		/// Gets the STA Group Configuration
		/// </summary>
		public STAGroup STAGroup { get { return staGroup; } }

		/// <summary>
		/// Gets the active list of STAs we will contact
		/// </summary>
		private ServiceSelector<STAElement> GetServiceSelector()
		{
			var selector = servicePool.getServiceSelector();
			return selector;
		}

		/// <summary>
		/// Gets a ticket for a given user, farm, application and
		/// server address
		/// </summary>
		/// <exception cref="StaClientException">A problem occurred connecting to a STA</exception>
		/// <exception cref="ArgumentOutOfRangeException">A problem occurred interpreting a STA's reply</exception>
		public ServiceAddressTicket GetTicket(STATicketData ticketData)
		{
			// All three are dereferenced below, so a request missing any of them is refused up
			// front rather than failing per STA.
			if (ticketData.IcaServerAddress == null || ticketData.Token == null || ticketData.ApplicationName == null)
			{
				throw new ArgumentOutOfRangeException("ticketData");
			}

			// Tokens without an account identity are sent as the anonymous user and domain.
			String userName = ANONYMOUS;
			String userDomain = ANONYMOUS;

			AccountIdentity accountIdentity = ticketData.Token.AccountIdentity;
			if (accountIdentity != null)
			{
				userName = accountIdentity.getAccount(String.Empty);
				userDomain = accountIdentity.getAuthority(String.Empty);
			}

			// Default to a single ticket per STA server.
			var useTwoTickets = ticketData.UseSessionReliability || ticketData.UseTwoTickets
				|| (HdxOverUdpUtilities.IsFeatureEnabled() && HasUdpTicketData(ticketData));

			// Built once and reused for every STA tried, so each retry sends the same connection
			// info.
			var xData = GenerateCtxConnInfoDoc(ticketData.IcaServerAddress, userName,
												userDomain, ticketData.ApplicationName, PROTOCOL);

			var subTickets = new List<String[]>();

			var serviceSelector = GetServiceSelector();

			// Only an explicit two-ticket request asks for a second ticket; session reliability or
			// UDP data alone change the ticket version but still stop after one.
			var maxTickets = ((ticketData.UseTwoTickets) ? 2 : 1);
			// A failed STA adds nothing, so the loop keeps selecting services until enough tickets
			// are collected or the selector runs out.
			while (subTickets.Count < maxTickets)
			{
				//Only bypass for first service
				var ignoreBypass = subTickets.Count == 0;
				// Only the first ticket may pick an STA that is currently bypassed; the second
				// must come from one not yet marked failed.
				var service = serviceSelector.getService(ignoreBypass);

				if (service == null)
				{
					//If on the second row (control + ICA), but there are no more 
					//	available services, return a valid first row
					//	This happens if OT is on and there is only one service
					if (subTickets.Count > 0) break;
					var staUrls = GetStaUrls(staGroup);
					Private.Logging.WingPrivateLogger.LogSTAClientImplAllStasFailed(staUrls);
					throw new StaClientException(XmlClientLocaliser.GetAllStasFailedMessage(), null);
				}

				STATicketTransaction trans = null;
				try
				{
					// Attempt to generate ticket
					trans = CreateTransactionWithUrl(service);

					// After a v4 rejection the same service is asked again with a v1 request,
					// since the service is not marked failed on that path.
					var staTicket = TryTaTransaction(trans, ticketData, xData,
						tryV4Tickets: useTwoTickets && v4TicketCapable);
					if (staTicket == null)
					{
						serviceSelector.markFailed(service);
					}
					else
					{
						subTickets.Add(staTicket);
					}
				}
				catch (MalformedURLException)
				{
					Private.Logging.WingPrivateLogger.LogStaClientInvalidStaAddress(service.StaUrl);
					serviceSelector.markFailed(service);
				}
				catch (WireException e)
				{
					// SAFE: Fallback for old STAs
					// Non-Backward compatibility fix, disable using two tickets per
					// STA for all subsequent STAs
					if (useTwoTickets && v4TicketCapable && e.ErrorId == "CharlotteErrorBadRequest")
					{
						Private.Logging.WingPrivateLogger.LogStaClientImplStaV4TicketsNotSupported(service.StaUrl);
						v4TicketCapable = false;
					} else {
						// Safe: Informational logging
						if (!serviceSelector.isFailed(service))
						{
							e.logException(trans, XmlClientLocaliser.GetStaFailedMessage());
						}
						serviceSelector.markFailed(service);
					}
				}
				catch (TransactionStatusException tse)
				{
					// Safe: Informational logging
					if (!serviceSelector.isFailed(service))
					{
						tse.logException(trans, XmlClientLocaliser.GetStaFailedMessage());
					}
					serviceSelector.markFailed(service);
				}
			}

			return BuildTicket(subTickets, ticketData.UseTwoTickets);
		}

		private bool HasUdpTicketData(STATicketData ticketData)
		{
			if (ticketData == null)
			{
				return false;
			}
			// Any single UDP address is enough to make the request use v4 tickets when the UDP
			// feature is on.
			return ticketData.UdpCgpIcaServerAddress != null || ticketData.UdpCgpServerAddress != null ||
				ticketData.UdpDtlsServerAddress != null ||
				ticketData.UdpHtmlServerAddress != null ||
				ticketData.UdpIcaServerAddress != null;
		}

		private string[] GetStaUrls(STAGroup staGroup)
		{
			if (staGroup != null && staGroup.StaURLs != null)
			{
				// Lets the all-failed log list every configured STA, not just those tried on this
				// request.
				return staGroup.StaURLs.Select(item => item.StaUrl).ToArray();
			}
			return new string[] {};
		}

		/// <summary>
		/// Constructs a single ticket from the list of tickets returned.
		///
		/// Specifically this creates a ticket as described in the following backstory:
		/// 
		/// There are a number of STAs provided in the access method.
		/// When we handle STA tickets we do not know whether the STAs support
		/// session reliability.
		/// To get around this we initially try to create a two-digit ticket
		/// containing the two tickets (ICA Address and Control Address).
		/// This will fail if there are any pre-Hambledon STAs listed.
		/// In this case a single ticket containing only the ICA Address is
		/// created.
		/// </summary>
		/// <param name="subTickets">Tickets to combine inoto a ticket needed</param>
		/// <param name="useTwoTickets">Override to force the STAs to use two ticktes</param>
		/// <returns></returns>
		private static ServiceAddressTicket BuildTicket(IList<String[]> subTickets, Boolean useTwoTickets)
		{
			// Expects at least one entry; GetTicket never calls this with an empty list because it
			// throws first.
			var ticketCount = subTickets.Count;
			var firstTicket = subTickets[0];

			var ticket = TICKET_SEPARATOR;

			// Two tickets, such as one from each of two STAs, are marked with the version field
			// 42, and each contributes its authority id and ticket, e.g. ";42;A1;T1;A2;T2". One
			// ticket keeps its own version: ";v;A1;T1".
			ticket += useTwoTickets && ticketCount == 2 ? "42" : firstTicket[0];

			ticket += TICKET_SEPARATOR + firstTicket[1] +
					  TICKET_SEPARATOR + firstTicket[2];

			if (useTwoTickets && ticketCount == 2)
			{
				var controlTicket = subTickets[1];
				ticket += TICKET_SEPARATOR + controlTicket[1] +
						  TICKET_SEPARATOR + controlTicket[2];
			}

			return new ServiceAddressTicket(ticket);
		}


		/// <summary>
		/// Attempts a single ticket request from a STA
		/// </summary>
		/// <param name="trans"></param>
		/// <param name="ticketData"></param>
		/// <param name="xData"></param>
		/// <param name="tryV4Tickets">Force attempt at v4 ticket transaction</param>
		/// <exception cref="TransactionStatusException">Something went wrong trying to request the ticket</exception>
		/// <returns>Ticket version, authority, ticket</returns>
		private static string[] TryTaTransaction(STATicketTransaction trans, 
			STATicketData ticketData, String xData, Boolean tryV4Tickets)
		{
			string staVersion;
			if (tryV4Tickets)
			{
				staVersion = STA_VERSION4;

				var addresses = new Dictionary<string, string>();

				// The ICA address is always present; the remaining entries are added only when
				// their source addresses exist.
				addresses[VALUENAME_ICA_ADDRESS] = ticketData.IcaServerAddress.Address;
				
				if (ticketData.CgpServerAddress != null && ticketData.CgpIcaServerAddress != null)
				{
					// Sent as "cgpServer:cgpIca", and only when both parts are present.
					addresses[VALUENAME_CGP_ADDRESS] = ticketData.CgpServerAddress.Address + ":" +
													   ticketData.CgpIcaServerAddress.Address;
				}

				if (ticketData.SslRelayAddress != null)
					addresses[VALUENAME_SSLRELAY_ADDRESS] = ticketData.SslRelayAddress.Address;

				if (HdxOverUdpUtilities.IsFeatureEnabled())
				{
					if (ticketData.UdpCgpServerAddress != null && ticketData.UdpCgpIcaServerAddress != null)
					{
						addresses[VALUENAME_UDP_CGP_ADDRESS] = string.Concat(ticketData.UdpCgpServerAddress.Address, ":",
							ticketData.UdpCgpIcaServerAddress);
					}

					if (ticketData.UdpDtlsServerAddress != null)
					{
						addresses[VALUENAME_UDP_DTLS_ADDRESS] = ticketData.UdpDtlsServerAddress.Address;
					}

					if (ticketData.UdpHtmlServerAddress != null)
					{
						addresses[VALUENAME_UDP_HTML_ADDRESS] = ticketData.UdpHtmlServerAddress.Address;
					}

					if (ticketData.UdpIcaServerAddress != null)
					{
						addresses[VALUENAME_UDP_ICA_ADDRESS] = ticketData.UdpIcaServerAddress.Address;
					}
				}
				addresses[VALUENAME_XDATA] = xData;
				addresses[VALUENAME_REFRESHABLE] = "false";

				trans.Values = addresses;

				trans.Refreshable = false;
			}
			else
			{
				staVersion = STA_VERSION1;

				trans.Data = ticketData.IcaServerAddress.Address;
				trans.XData = xData;
			}

			// Restricting the accepted type makes the reply check below meaningful: the STA must
			// answer with exactly the version requested.
			trans.AllowedTicketTypes = new[] {staVersion};
			trans.AllowedAuthorityIdTypes = new[] { STA_VERSION1 };
			trans.Transact(); 
			
			// Verify we got something appropriate
			if (staVersion.Equals(trans.TicketType) &&
				STA_VERSION1.Equals(trans.AuthorityType) &&
				!IsDummyTicket(trans.Ticket))
			{
				return new[] {trans.TicketVersion, trans.AuthorityId, trans.Ticket};
			}

			Private.Logging.WingPrivateLogger.LogStaClientImplBadTicket(trans.RequestUrl, staVersion, trans.TicketType,
																		STA_VERSION1, trans.AuthorityType);
			return null;
		}

		/// <summary>
		/// Checks if a ticket is a dummy ticket.
		///	Dummy tickets are used as placeholders in the return value from GetTicket 
		/// if the STA was unable to return a ticket for the row in question
		/// </summary>
		/// <param name="ticket"></param>
		/// <returns></returns>
		private static bool IsDummyTicket(String ticket)
		{
			if (!String.IsNullOrEmpty(ticket))
			{
				// A ticket made entirely of '0' characters, such as "0000", is a placeholder and
				// is rejected; null or empty tickets are not treated as dummies.
				var isDummyTicket = ticket.All(ch => ch == '0');
				return isDummyTicket;
			}
			return false;
		}

		/// <summary>
		/// Creates a CtxConnInfo Doc with given attributes
		/// </summary>
		private static String GenerateCtxConnInfoDoc(ServiceAddress serverAddress, String userName,
													 String userDomain, String applicationName,
													 String protocol)
		{
			var ctxConnInfoDoc = "<?xml version=\"1.0\"?>";
			// The doctype sits inside a comment, so parsers never try to fetch the DTD.
			ctxConnInfoDoc += "<!--DOCTYPE CtxConnInfoProtocol SYSTEM \"CtxConnInfo.dtd\"-->";
			ctxConnInfoDoc += "<CtxConnInfo version=\"1.0\">";

			ctxConnInfoDoc += "<ServerAddress>" + Escape(serverAddress.Address) + "</ServerAddress>";
			ctxConnInfoDoc += "<UserName>" + Escape(userName) + "</UserName>";
			ctxConnInfoDoc += "<UserDomain>" + Escape(userDomain) + "</UserDomain>";
			ctxConnInfoDoc += "<ApplicationName>" + Escape(applicationName) + "</ApplicationName>";
			ctxConnInfoDoc += "<Protocol>" + Escape(protocol) + "</Protocol>";

			ctxConnInfoDoc += "</CtxConnInfo>";

			return ctxConnInfoDoc;
		}


		/// <summary>
		/// Every value is escaped because the document is embedded as XML sent to the STA; value
		/// must not be null or the loop throws.
		/// </summary>
		private static String Escape(String value)
		{
			/* this method replaces occurrences of special characters
			 * such as &, <, >, etc. by their corresponding escaped values.
			 * This is required since it is sent to the STA in an xml
			 * document. Ref:bugid=92046,
			*/
			var valueBuffer = new StringBuilder();

			foreach (var valueChar in value)
			{
				switch (valueChar)
				{
					case '&':
						{
							valueBuffer.Append("&amp;");
							break;
						}

					case '<':
						{
							valueBuffer.Append("&lt;");
							break;
						}

					case '>':
						{
							valueBuffer.Append("&gt;");
							break;
						}

					case '\'':
						{
							valueBuffer.Append("&apos;");
							break;
						}

					case '"':
						{
							valueBuffer.Append("&quot;");
							break;
						}

					default:
						{
							valueBuffer.Append(valueChar);
							break;
						}
				}
			}

			return valueBuffer.ToString();
		}

		private STATicketTransaction CreateTransactionWithUrl(STAElement sta)
		{
			if (sta == null)
			{
				// Missing entries share the malformed-address path so the caller's single catch
				// marks the service failed.
				throw new MalformedURLException(String.Empty);
			}

			try
			{
				var uri = new Uri(sta.StaUrl);

				if (!allowedStaSchemes.Contains(uri.Scheme))
				{
					//if scheme is different than what we allow in WI then either modify the allowedStaSchemes or throw this exception                    
					throw new MalformedURLException(sta.StaUrl);
				}
				var port = uri.Port;
				// An "ssl" URL without an explicit port uses 443.
				if (port == -1 && uri.Scheme == "ssl")
				{
					port = 443;
				}

				return new STATicketTransaction(ioconfig, uri.Scheme, uri.Host, port, uri.PathAndQuery, null,
												sta.StaValidationEnabled, sta.StaValidationSecret);
			}
			catch (ArgumentNullException)
			{
				throw new MalformedURLException(sta.StaUrl ?? String.Empty);
			}
			catch (UriFormatException)
			{
				throw new MalformedURLException(sta.StaUrl);
			}
		}
	}
}
