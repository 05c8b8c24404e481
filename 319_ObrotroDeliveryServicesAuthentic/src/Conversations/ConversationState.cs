namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations
{
	using System.Collections.Generic;
	using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
	using Obrotro.DeliveryServices.Authentication.Forms.Template;
	using Obrotro.DeliveryServices.Security.Claims.Interfaces;
	using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
	using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
	/// Maintains the state of the current conversation.
	/// </summary>
	public class ConversationState
	{
		/// <summary>
		/// Localised / Cultured assets for the forms
		/// </summary>
		public FormsTemplateEngine TemplateEngine { get; set; }

		/// <summary>
		/// The actual conversation controller.
		/// </summary>
		public IFormsConversation CurrentConversation { get; set; }

		/// <summary>
		/// Request token for this conversation
		/// </summary>
		public RequestToken RequestToken { get; set; }

		/// <summary>
		/// Token issuing service for this conversation
		/// </summary>
        public ITokenService TokenIssuingService { get; set; }

		/// <summary>
		/// ClaimsFactory for this conversation
		/// </summary>
		public IClaimsFactory ClaimsFactory { get; set; }

		/// <summary>
		/// Flag that indicates whether the protocol used by this conversation
		/// is normal/web, or delegated.
		/// </summary>
		public bool Delegated { get; set; }

		/// <summary>
		/// The optional Cipher that serves to encrypt/decrypt messages shared between
		/// Delegated Forms and Auth Manager.
		/// </summary>
		public IStringCipher Cipher { get; set; }

		/// <summary>
		/// Extensibility to store on the conversation.
		/// This collection has been added so that clients can persist "dirty" state in the session, 
		/// so they don't have to reconstruct by having multiple services achieve the same action.
		/// E.g. get the allowed methods for credential collection and output to page.
		/// then on POST verify the incoming methods against the allowed methods.
		/// </summary>
		public Dictionary<string,object> Extensions { get; private set; }

		/// <summary>
		/// ctor
		/// </summary>
		public ConversationState()
		{
			// Extensions always starts empty and is never null, so callers may add to it directly;
			// it is kept in the session with the rest of the state.
			Extensions = new Dictionary<string, object>();
		}
	}
}
