namespace Obrotro.DeliveryServices.Security.Messages
{
    using System;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public partial class RequestTokenResponseFactory<T> where T : RequestTokenResponse
    {
        /// <summary>
        /// Builds the response of the shape T for an issued token: the relying party it is for, its
        /// template, its serialized form and its lifetime from start to expiry.
        /// </summary>
        public static T CreateFromToken(IToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            var response = Activator.CreateInstance<T>();
            response.ServiceId = token.RelyingParty.Id;
            response.TokenTemplate = token.RequiredTokenTemplate ?? string.Empty;
            response.Token = token.Serialize();
            response.SetTokenLifetime(token.Start, token.Expiry);
            return response;
        }
    }
}
