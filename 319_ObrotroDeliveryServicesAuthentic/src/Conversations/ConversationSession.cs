namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations
{
	using System;
	using System.Web;
	using System.Web.Mvc;

	using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
	using Obrotro.DeliveryServices.Mvc.Utilities;
	using Obrotro.DeliveryServices.ServiceLocator;

	/// <summary>
	/// Handles the session state during a form conversation.
	/// </summary>
	public class ConversationSession
	{
		/// <summary>
		/// Use a date of 1999-11-09 23:12:40 to expire the session cookie.
		///   The standard .Net cookie expiry date of 1/1/80 can cause a NetScaler Gateway 
		///   snapshot failure in some specific environments.  Avoid this by using the following expiry.
		/// </summary>
		private static readonly DateTime ExpiredTime = new DateTime(1999, 11, 9, 23, 12, 40).ToUniversalTime();


		/// <summary>
		/// Session factory method.
		/// </summary>
		/// <param name="controller"></param>
		/// <returns></returns>
		public static ConversationSession CreateConversationSession(ControllerBase controller)
		{
			// Incomplete contexts are rejected here rather than failing later when the session is
			// used.
			if (controller == null) throw new ArgumentNullException("controller"); ;

			// NOTE, this is a check to prevent functional tests from erroring on missing behaviors.
			if (controller.ControllerContext == null ||
				controller.ControllerContext.HttpContext == null ||
				controller.ControllerContext.HttpContext.Session == null ||
				controller.ControllerContext.HttpContext.Response == null ||
				controller.ControllerContext.HttpContext.Request == null)
			{
				throw new ArgumentOutOfRangeException("controller");
			}

			// NOTE, in testing, this may not be in the ServiceLocator. The SessionCookieName has a default, which should
			// be ok for Testing.
			SessionStateSettings sessionStateSettings = ServiceLocation.GetInstance<SessionStateSettings>();

			return new ConversationSession(
				controller.ControllerContext.HttpContext.Session,
				controller.ControllerContext.HttpContext.Response,
				controller.ControllerContext.HttpContext.Request.ApplicationPath,
				sessionStateSettings.SessionCookieName);
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="session"></param>
		/// <param name="response"></param>
		/// <param name="path">Root path of the ASP.NET application.</param>
		/// <param name="sessionCookieName"></param>
		private ConversationSession(HttpSessionStateBase session, HttpResponseBase response, string path, string sessionCookieName)
		{
			TraceHelper.Tracer.WriteVerbose("Create conversation session");

			this.Session = session;
			this.Response = response;
			this.Path = path;
			this.SessionCookieName = sessionCookieName;
		}

		/// <summary>
		/// Get the Session, for this session
		/// </summary>
		public HttpSessionStateBase Session { get; private set; }
		/// <summary>
		/// Get the Response for this session.
		/// </summary>
		public HttpResponseBase Response { get; private set; }
		/// <summary>
		/// The Path, to protect your cookie
		/// </summary>
		public string Path { get; private set; }
		/// <summary>
		/// The SessionCookieName, from config
		/// </summary>
		public string SessionCookieName { get; private set; }

		/// <summary>
		/// Ends the session.
		/// </summary>
		public void End()
		{
			TraceHelper.Tracer.WriteInformation("Ending Conversation session");

			// With no session there is nothing to clear, so no expiring cookie is written either.
			if (this.Session == null)
			{
				TraceHelper.Tracer.WriteWarning("No session found");
				return;
			}

			// Get the session id for later invalidation
			string sessionId = this.Session.SessionID;

			// Kill the session
			this.Session.Clear();
			this.Session.Abandon();

			// Add an expired session cookie with the same name as the .NET SessionID
			TraceHelper.Tracer.WriteVerbose("Adding session cookie to expire session.");

			// The cookie's path must match the application path or the browser keeps the original
			// session cookie alongside this one.
			this.Response.Cookies.Add(new HttpCookie(this.SessionCookieName, sessionId) { Expires = ExpiredTime, Path = this.Path });
		}
	}
}
