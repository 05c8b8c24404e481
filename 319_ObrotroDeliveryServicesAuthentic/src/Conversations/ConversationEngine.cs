namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Configuration;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Security.Cryptography;
	using System.Web;
	using System.Web.Mvc;
	using System.Web.Routing;
	using System.Xml;
	using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
	using Obrotro.DeliveryServices.Authentication.Forms.Template;
	using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
	using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
	using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
	using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
	using Obrotro.DeliveryServices.Authentication.FormsProtocol.Properties;
	using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
	using Obrotro.DeliveryServices.Security.Authentication;
	using Obrotro.DeliveryServices.Security.Authentication.Xml;
	using Obrotro.DeliveryServices.Security.Claims.Interfaces;
	using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
	using Obrotro.DeliveryServices.Security.Messages;
	using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
	using Obrotro.DeliveryServices.ServiceLocator;
	using Obrotro.DeliveryServices.Mvc.Utilities;
	using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

	/// <summary>
	///   This class handles aspects of the Forms Conversation Protocol.
	///   Handles requests and responses from forms and produces RequestTokenResponses as appropriate
	/// </summary>
	public class ConversationEngine
	{
		/// <summary>
		/// Key under which the whole ConversationState object lives in the ASP.NET session; the
		/// getter and setter of ConversationState both read and write through it.
		/// </summary>
		public static readonly string ConversationSessionKey = "FormsEngine:ConversationState";
		public static readonly string PostbackRouteDataItemName = "postbackAction";
		public static readonly string CancelRouteDataItemName = "cancelAction";
		public static readonly string ConversationRouteDataItemName = "conversationFactory";

		public const string ConstConversationSessionKey = "FormsEngine:ConversationState";
		public const string FormsNamespaceV1 = "http://obrotro.com/authentication/response/1";
		public const string FormsProtocolContentType = "application/vnd.obrotro.authenticateresponse-1+xml";
		public const string DelegatedFormsResponseContentType = "application/x-www-form-urlencoded+octetstream";

		#region Constructor

		/// <summary>
		/// Creating the ConversationSession here throws if the controller has no context, session,
		/// request or response, so an engine can't exist without a live HTTP context.
		/// </summary>
		public ConversationEngine(ControllerBase controller)
		{
			if (controller == null) throw new ArgumentNullException("controller");

			this.Controller = controller;
			this.ConversationSession = ConversationSession.CreateConversationSession(this.Controller);
		}

		#endregion

		#region Protected Properties

		/// <summary>
		///   The ControllerBase hosting Startconversation and ProcessResult
		/// </summary>
		protected ControllerBase Controller { get; private set; }

		// Stores a session for conversation state. 
		protected ConversationSession ConversationSession { get; private set; }

		#endregion

		#region Protocol Methods

		/// <summary>
		///   Implement the protocol Startconversation
		/// </summary>
		/// <returns>ActionResult that produces the response to startconversation</returns>
		public virtual ActionResult StartConversation(RequestToken requestToken, ITokenService tokenIssuingService, IClaimsFactory claimsFactory)
		{
			// Create the conversation state for this conversation
			ConversationState conversationState = this.CreateConversationState(requestToken, tokenIssuingService, claimsFactory);

			// The state must be stored in the session before Start runs, because ProcessFormResult
			// may end the session and later calls read the state back from it.
			this.ConversationState = conversationState;

			RequestContext requestContext = this.Controller.ControllerContext.RequestContext;

			return ProcessFormResult(
				this.Controller.ControllerContext.HttpContext,
				conversationState.CurrentConversation.Start(GetPostbackUrl(requestContext), GetCancelUrl(requestContext), Controller.ControllerContext.HttpContext),
				conversationState);
		}

		/// <summary>
		///   Implement the protocol StartDelegatedconversation
		/// </summary>
		/// <returns>ActionResult that produces the response to startconversation</returns>
		public virtual ActionResult StartDelegatedConversation(IStringCipher cipher)
		{
			// Create the conversation state for this conversation
			ConversationState conversationState = this.CreateDelegatedConversationState(cipher);

			// Same ordering as the normal start: store the state first, then start the
			// conversation, so a later postback or cancel finds it.
			this.ConversationState = conversationState;

			RequestContext requestContext = this.Controller.ControllerContext.RequestContext;

			return ProcessFormResult(
				this.Controller.ControllerContext.HttpContext,
				conversationState.CurrentConversation.Start(GetPostbackUrl(requestContext), GetCancelUrl(requestContext), Controller.ControllerContext.HttpContext),
				conversationState);
		}

		/// <summary>
		///   Process a form response
		/// </summary>
		/// <returns>ActionResult</returns>
		public virtual ActionResult ProcessFormResponse()
		{
			// State is read from the session on every postback; if the request reaches a server
			// that never saw the start, this is null.
			ConversationState conversationState = this.ConversationState;
			if (conversationState == null)
			{
				TraceHelper.Tracer.WriteError("[ConversationEngine.ProcessFormResponse] ConversationState is null. Is this the result of a mis-configured load balancer without 'sticky' load-balancing");
				return new HttpStatusActionResult(HttpStatusCode.BadRequest);
			}

			try
			{
				// Delegated clients post an encrypted body instead of a normal form, so their
				// fields are decrypted and parsed here rather than taken from Request.Form.
				NameValueCollection formData = conversationState.Delegated
					? GetDelegatedFormData(this.Controller.ControllerContext.HttpContext.Request, conversationState.Cipher)
					: this.Controller.ControllerContext.HttpContext.Request.Form;

				return ProcessFormResult(Controller.ControllerContext.HttpContext, conversationState.CurrentConversation.ProcessFormResponse(Controller.ControllerContext.HttpContext, formData), conversationState);
			}
			catch (Exception e)
			{
				TraceHelper.Tracer.WriteError("Failed to process the form. Error was: {0}", e);
				return ProcessFormResult(this.Controller.ControllerContext.HttpContext, FormResult.UnrecoverableFailure, conversationState);
			}
		}

		public virtual ActionResult Cancel()
		{
			// Cancel without stored state, for example after the session has already ended, gets a
			// 400 response.
			ConversationState conversationState = this.ConversationState;
			if (conversationState == null)
			{
				return new HttpStatusActionResult(HttpStatusCode.BadRequest);
			}

			return ProcessFormResult(this.Controller.ControllerContext.HttpContext, conversationState.CurrentConversation.Cancel(Controller.ControllerContext.HttpContext), conversationState);
		}
		#endregion

		#region Implementation methods.

		public ActionResult XmlActionResult(XmlDocument xmlDocument)
		{
			return new RenderedFormActionResult(xmlDocument, this.GetRequestCultures(), this.GetAvailableCultures());
		}

		public static ActionResult FormActionResult(RenderedForm form,
			CultureInfo[] requestedCultures,
			IEnumerable<CultureInfo> availableCultures)
		{
			return new RenderedFormActionResult(form, requestedCultures, availableCultures);
		}

		protected virtual ActionResult ProcessFormResult(HttpContextBase httpContext, FormResult result, ConversationState conversationState)
		{
			// Cache headers go on every outcome, including pending forms, so no step of the
			// conversation can be replayed from the browser cache.
			this.DisableClientCaching();

			switch (result)
			{
				case FormResult.Pending:
					// A pending result asks the conversation for its next form; a form marked
					// Complete is the last one, so the session ends even though a form is still
					// shown.
					RenderedForm form = conversationState.CurrentConversation.GetNextForm();

					if (form.Complete)
					{
						this.SessionEnd();
					}

					return FormActionResult(
						form,
						this.GetRequestCultures(),
						this.GetAvailableCultures(conversationState.TemplateEngine));

				// Success, cancel and failure all end the session before building their response,
				// so no later postback can reuse this conversation.
				case FormResult.Success:
					this.SessionEnd();

					return GetSuccessResult(httpContext, conversationState);

				case FormResult.Cancelled:
					this.SessionEnd();

					return CancelFormActionResult(conversationState.TemplateEngine);

				case FormResult.UnrecoverableFailure:
				// Any unknown FormResult value is treated the same as an unrecoverable failure.
				default: // The default is to show a failure form.
					this.SessionEnd();

					return FailureFormActionResult(conversationState.TemplateEngine);
			}
		}

		/// <summary>
		///   GetSuccessResult returns an ActionResult that contains a RequestTokenResponse or a DelegatedFormsResult,
		///   depending on whether the conversation is delegated or not.
		/// </summary>
		/// <param name="httpContext">HttpContextBase of request.</param>
		/// <param name="conversationState">Conversation state, for current conversation.</param>
		/// <returns></returns>
		protected virtual ActionResult GetSuccessResult(HttpContextBase httpContext, ConversationState conversationState)
		{
			if (!conversationState.Delegated)
			{
				return GetRSTR(httpContext, conversationState);
			}

			return GetDelegatedFormsResult(conversationState);
		}

		protected static NameValueCollection GetDelegatedFormData(HttpRequestBase request, IStringCipher cipher)
		{
			// Anything other than a POST with the delegated content type, or a missing cipher,
			// yields an empty collection instead of an error.
			if (!IsDelegatedFormsRequest(request) || cipher == null)
			{
				// Not enough info to work with.
				return new NameValueCollection();
			}

			// Read the body of the request, as a byte array.
			byte[] encryptedBytes = ReadDelegatedFormsReponse(request);

			// An empty body gives an empty collection without calling the cipher.
			if (encryptedBytes == null || encryptedBytes.Length == 0)
			{
				return new NameValueCollection();
			}

			try
			{
				string postData = cipher.DecryptRaw(encryptedBytes);

				return string.IsNullOrEmpty(postData)
					? new NameValueCollection()
					: HttpUtility.ParseQueryString(postData);
			}
			catch (CryptographicException exception)
			{
				FormsProtocolLogger.LogDelegatedFormDecryptionFailure(exception);
				throw;
			}
		}

		protected static bool IsDelegatedFormsRequest(HttpRequestBase request)
		{
			return request != null
				   && request.HttpMethod.Equals(HttpVerbs.Post.ToString(), StringComparison.OrdinalIgnoreCase)
				   && request.ContentType.Equals(DelegatedFormsResponseContentType);
		}

		/// <summary>
		/// Read the response from Delegated Forms.
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		protected static byte[] ReadDelegatedFormsReponse(HttpRequestBase request)
		{
			// Reads the whole request body into memory with no size limit; the reader disposes the
			// input stream when it finishes.
			List<byte> bytes = new List<byte>();

			using (BinaryReader inputStreamReader = new BinaryReader(request.InputStream))
			{
				bool dataRead;

				// Read the body in chunks of 1000 bytes until no more data is returned.
				do
				{
					// ReadBytes returns an empty array only at end of stream, which ends the loop.
					var readBinary = inputStreamReader.ReadBytes(1000);
					dataRead = readBinary.Length > 0;

					if (dataRead)
					{
						bytes.AddRange(readBinary);
					}
				} while (dataRead);
			}

			return bytes.ToArray();
		}

		/// <summary>
		/// Get the request token response result, for conversation.
		/// </summary>
		/// <param name="conversationState"></param>
		/// <returns></returns>
		protected ActionResult GetRSTR(HttpContextBase httpContext, ConversationState conversationState)
		{
			return new XmlResult()
			{
				Data = this.GetRequestTokenResponse(
					httpContext,
					conversationState,
					ConversationEngine.GetAuthenticationResult(conversationState.CurrentConversation)),
				ContentType = "application/vnd.obrotro.requesttokenresponse+xml",
				StatusCode = HttpStatusCode.OK
			};
		}

		/// <summary>
		/// Create an ActionResult containing the delegated forms result, for conversation.
		/// </summary>
		/// <param name="conversationState"></param>
		/// <returns></returns>
		protected ActionResult GetDelegatedFormsResult(ConversationState conversationState)
		{
			// Group SIDs go into the delegated result only when DFASettings is registered and
			// IncludeGroups is set; a missing settings object means no groups.
			var settings = ServiceLocation.GetInstanceOrDefault<DFASettings>();
			var includeGroupSids = settings != null && settings.IncludeGroups;
			
			return new XmlResult()
			{
				Data = DelegatedFormsResult.Create(
					GetAuthenticationResult(conversationState.CurrentConversation),
					conversationState.Cipher,
					includeGroupSids),
				ContentType = "application/vnd.obrotro.delegatedformsresult+xml",
				StatusCode = HttpStatusCode.OK
			};
		}

		/// <summary>
		///   CreateFailureFormActionResult creates the failure form ActionResult.
		///   It avoids the conversation and protocol, it is always immediate.
		/// </summary>
		/// <param name="templateEngine"></param>
		/// <returns>ActionResult containing the failure form</returns>
		protected ActionResult FailureFormActionResult(FormsTemplateEngine templateEngine, string logMessage = null)
		{
			// The failure and cancel forms are built directly from the template engine, so they
			// still render after the session, and with it the conversation, has ended.
			CultureInfo[] cultures = this.GetRequestCultures();

			FailureForm failureForm = new FailureForm(
				templateEngine,
				cultures,
				logMessage);
			RenderedForm form = failureForm.GetNextForm();

			return FormActionResult(form, cultures, this.GetAvailableCultures());
		}

		/// <summary>
		///   CancelFormActionResult creates the cancelled form ActionResult.
		///   It avoids the conversation and protocol, it is always immediate.
		/// </summary>
		/// <param name="templateEngine"></param>
		/// <returns></returns>
		protected ActionResult CancelFormActionResult(FormsTemplateEngine templateEngine)
		{
			CultureInfo[] cultures = this.GetRequestCultures();

			CancelledForm cancelledForm = new CancelledForm(templateEngine, cultures);
			RenderedForm form = cancelledForm.GetNextForm();

			return FormActionResult(form, cultures, this.GetAvailableCultures());
		}

		protected CultureInfo[] GetRequestCultures()
		{
			return UserLanguageParser.ParseUserLanguages(this.Controller.ControllerContext.HttpContext.Request.UserLanguages);
		}

		protected IEnumerable<CultureInfo> GetAvailableCultures(FormsTemplateEngine templateEngine)
		{
			// A missing template engine or localiser factory gives an empty list of available
			// cultures instead of an exception.
			return templateEngine == null || templateEngine.LocaliserFactory == null
				? new CultureInfo[0]
				: templateEngine.LocaliserFactory.AvailableLocales;
		}

		protected IEnumerable<CultureInfo> GetAvailableCultures()
		{
			ConversationState conversationState = this.ConversationState;

			return conversationState == null
				? new CultureInfo[0]
				: this.GetAvailableCultures(conversationState.TemplateEngine);
		}

		/// <summary>
		/// Returns authentication result, if done during the conversation.
		/// </summary>
		/// <param name="conversation"></param>
		/// <returns>AuthenticationResult or null</returns>
		protected static AuthenticationResult GetAuthenticationResult(IFormsConversation conversation)
		{
			// Conversations that don't implement IAuthenticationResultHolder yield null, and a
			// null result makes GetRequestTokenResponse return null data.
			return conversation is IAuthenticationResultHolder ? ((IAuthenticationResultHolder)conversation).AuthenticationResult : null;
		}

		/// <summary>
		///   Create responses to request tokens from results, or relying party tokens.
		///   No access to the HttpContext, so can't use this.Response
		/// </summary>
		/// <param name="conversationState"></param>
		/// <param name="result">Authentication result for request token</param>
		/// <returns></returns>
		protected virtual object GetRequestTokenResponse(HttpContextBase httpContext, ConversationState conversationState, AuthenticationResult result)
		{
			// A missing result is checked before the state, so a null state with a null result
			// returns null instead of throwing.
			if (result == null) return null;

			if (conversationState == null)
			{
				throw new ArgumentNullException("conversationState");
			}

			return
				new RequestTokenResponseFactory(
					conversationState.TokenIssuingService,
					httpContext,
					conversationState.RequestToken,
					result,
					null,
					// BUG 255165: QueryCredentialsDataService was not called so I pass in the claimsFactory from the conversationState
					conversationState.ClaimsFactory
					)
					.Create();
		}

		/// <summary>
		///   Tell the browser not to cache, because this request. We want to prevent reinstatement via the back button.
		/// </summary>
		protected void DisableClientCaching()
		{
			HttpResponseBase response = this.Controller.ControllerContext.HttpContext.Response;

			// Several headers are sent so that both HTTP/1.1 and HTTP/1.0 clients and proxies
			// treat the page as uncacheable; the Expires date is simply one in the past.
			response.AppendHeader("Cache-Control", @"no-cache; private; no-store; must-revalidate; max-stale=0; post-check=0; pre-check=0; max-age=0");
			response.AppendHeader("Pragma", "no-cache");
			response.AppendHeader("Expires", @"Mon, 26 Jul 1997 05:00:00 GMT");
		}

		/// <summary>
		///   Gets the current FormsTemplateEngine instance from the service locator.
		/// </summary>
		/// <returns>The current FormsTemplateEngine instance</returns>
		protected static FormsTemplateEngine GetTemplateEngine()
		{
			FormsTemplateEngine templateEngine = ServiceLocation.GetInstanceOrDefault<FormsTemplateEngine>();

			if (templateEngine == null)
			{
				throw new ConfigurationErrorsException(Resources.FormsTemplateEngineNotInServiceLocator);
			}

			return templateEngine;
		}

		/// <summary>
		///   This helper function logs the configuration error
		///   #1473801 - Throw exception after writing configuration error to log.
		/// </summary>
		protected void LogConfigurationError(string localizedError)
		{
			FormsProtocolLogger.LogConfigurationError(localizedError);
			// Always throws after logging, so callers never continue past a configuration error.
			throw new ConfigurationErrorsException(localizedError);
		}

		/// <summary>
		///   Extracts the conversation from the named conversation in the service locator.
		///   If there is no configured conversation in the route info, or in the service
		///   locator, LogConfigurationError will be called.
		/// </summary>
		/// <param name="templateEngine">The form template engine to use to render the forms for this conversation</param>
		/// <returns>The currently configured LogonConversation</returns>
		protected virtual IFormsConversation GetNamedConversation(FormsTemplateEngine templateEngine)
		{
			string conversation = this.GetRouteDataString(ConversationRouteDataItemName);

			// LogConfigurationError throws, which is what keeps the null conversation name and the
			// null factory below from being used.
			if (string.IsNullOrEmpty(conversation))
				this.LogConfigurationError(
					string.Format(Resources.RouteDataItemNotFoundFormat, ConversationRouteDataItemName));

			// Get the NamedConversationFactory
			IFormsConversationFactory factory = ServiceLocation.GetInstanceOrDefault<IFormsConversationFactory>(conversation);

			if (factory == null)
				this.LogConfigurationError(
					string.Format(Resources.NamedConversationFactoryNotFoundInServiceLocatorFormat, conversation));

			return factory.Create(
				this.Controller.ControllerContext,
				templateEngine,
				this.GetRequestCultures());
		}

		protected virtual ConversationState CreateConversationState(RequestToken requestToken, ITokenService tokenIssuingService, IClaimsFactory claimsFactory)
		{
			FormsTemplateEngine templateEngine = GetTemplateEngine();

			// Normal conversations carry the request token, token service and claims factory that
			// are later used to build the token response; the cipher is unused.
			ConversationState conversationState = new ConversationState
			{
				CurrentConversation = this.GetNamedConversation(templateEngine),
				RequestToken = requestToken,
				TemplateEngine = templateEngine,
				TokenIssuingService = tokenIssuingService,
				ClaimsFactory = claimsFactory,
				Delegated = false,
				Cipher = null,
			};

			return conversationState;
		}

		protected virtual ConversationState CreateDelegatedConversationState(IStringCipher cipher)
		{
			FormsTemplateEngine templateEngine = GetTemplateEngine();

			// Delegated conversations carry only the cipher; ClaimsFactory is left null because
			// the success path for delegated state never builds a token response.
			ConversationState conversationState = new ConversationState
			{
				CurrentConversation = this.GetNamedConversation(templateEngine),
				RequestToken = null,  // not applicable for Delegated.
				TemplateEngine = templateEngine,
				TokenIssuingService = null, // not applicable for Delegated.
				Delegated = true,
				Cipher = cipher,
			};

			return conversationState;
		}

		/// <summary>
		///   Convenience property for changing strongly typed ConversationState object.
		/// </summary>
		/// <value> Conversation state. </value>
		public ConversationState ConversationState
		{
			get { return this.ConversationSession.Session[ConversationSessionKey] as ConversationState; }
			// Session.Add replaces any existing entry, so starting a conversation again overwrites
			// the previous state.
			protected set { this.ConversationSession.Session.Add(ConversationSessionKey, value); }
		}

		/// <summary>
		///   Convenience, terminate the session.
		/// </summary>
		protected void SessionEnd()
		{
			this.ConversationSession.End();
		}

		protected string GetRouteDataString(string valueName)
		{
			if (string.IsNullOrEmpty(valueName))
			{
				throw new ArgumentNullException("valueName");
			}

			// Returns null when the route value is missing or isn't a string.
			return this.Controller.ControllerContext.RouteData.Values[valueName] as string;
		}

		protected string ControllerName
		{
			get
			{
				string controllerName = this.Controller.GetType().Name;
				// Assumes the type name ends in "Controller"; for example, "FormsController"
				// becomes "Forms". A shorter name makes Substring throw.
				return controllerName.Substring(0, controllerName.Length - "Controller".Length);
			}
		}

		#region Action Url Resolution

		/// <summary>
		///   Generates the absolute url to the submit action
		/// </summary>
		/// <param name="requestContext"></param>
		/// <returns>Absolute uri to the submit action</returns>
		protected string GetPostbackUrl(RequestContext requestContext)
		{
			return
				FormsRouteResolver.ResolveRoute(
					this.GetRouteDataString(FormsRouteResolver.ControllerRouteDataItemName),
					this.GetRouteDataString(PostbackRouteDataItemName),
					this.GetRouteDataString(FormsRouteResolver.ProtocolRouteDataItemName),
					requestContext);
		}

		/// <summary>
		///   Generates the absolute url to the cancel action
		/// </summary>
		/// <param name="requestContext"></param>
		/// <returns>Absolute uri to the cancel action</returns>
		protected string GetCancelUrl(RequestContext requestContext)
		{
			return
				FormsRouteResolver.ResolveRoute(
					this.GetRouteDataString(FormsRouteResolver.ControllerRouteDataItemName),
					this.GetRouteDataString(CancelRouteDataItemName),
					this.GetRouteDataString(FormsRouteResolver.ProtocolRouteDataItemName),
					requestContext);
		}

		#endregion

		#endregion
	}
}
