/*
 * Extends the access gateway AccessInfo with a settable LogonEvidence, such as one produced by
 * FasEvidenceConverter.
 */
using Obrotro.DeliveryServices.Authentication.Fas;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Fas
{
    public class AccessInfoEx : Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway.AccessInfo
    {
        public LogonEvidence LogonEvidence
        {
            get;
            set;
        }
    }
}
