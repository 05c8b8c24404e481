/*
 * Carries what JsonModelBinder produced: at most one request is set, or Exception when binding
 * threw.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model
{
    public class JsonRequestHolder
    {
        public ChangePasswordRequest ChangePasswordRequest { get; set; }
        public UsernamePasswordRequest UsernamePasswordRequest { get; set; }

        public Exception Exception { get; set; }
    }
}
