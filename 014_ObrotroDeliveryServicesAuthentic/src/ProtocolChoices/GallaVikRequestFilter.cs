using System;
using System.Web;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Properties;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices
{
    /// <summary>
    /// Offers the GallaVik protocol choice to a request that came through a trusted gateway, when the
    /// configured credential validation mode matches the filter: one filter for the password mode,
    /// one for the password-less modes (kerberos, auto).
    /// </summary>
    public class GallaVikRequestFilter : IChoiceRequestFilter
    {
        private readonly GallaVikSettings settings;

        private readonly IGatewayMapper gatewayMapper;

        private readonly bool passwordRequired;

        public GallaVikRequestFilter(GallaVikSettings settings, IGatewayMapper gatewayMapper, bool passwordRequired)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings", Resources.NoGallaVikSettings);
            }

            if (gatewayMapper == null)
            {
                throw new ArgumentNullException("gatewayMapper", Resources.GatewayMapperMissing);
            }

            this.settings = settings;
            this.gatewayMapper = gatewayMapper;
            this.passwordRequired = passwordRequired;
        }

        public bool AddChoiceForRequest(HttpRequestBase request)
        {
            if (passwordRequired == settings.AllowsPasswordlessSso)
            {
                return false;
            }

            try
            {
                if (gatewayMapper.FindGateway(request) != null)
                {
                    return true;
                }

                TraceHelper.Tracer.WriteInformation(Resources.GatewayNotFoundFromHeaderWarningFormat);
                return false;
            }
            catch (GatewayNotTrustedException e)
            {
                TraceHelper.Tracer.WriteWarning(Resources.UntrustedGatewayWarningFormat, e.Message);
                return false;
            }
        }
    }
}
