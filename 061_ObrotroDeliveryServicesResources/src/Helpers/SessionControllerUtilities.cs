/*
 * Converts session models into the DTOs returned to clients. ConvertToDto is overloaded by
 * parameter type: a SessionState converts its enumeration type and each of its sessions, and a
 * SessionResult converts its status. The two enum mappings copy values one to one. Any unknown
 * value is logged as a warning and mapped to a fallback instead of throwing.
 */
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public static class SessionControllerUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Sessions is copied only when the model has a list. A null list leaves the DTO's Sessions
        /// as its constructor set it, while an empty list gives an empty DTO list.
        /// </summary>
        public static SessionStateDto ConvertToDto(SessionState sessionState)
        {
            var sessionStateDto = new SessionStateDto()
            {
                Enumeration = ConvertToDto(sessionState.EnumerationType)
            };

            if (sessionState.Sessions != null)
            {
                // Select with the method group binds to the ConvertToDto overload that matches
                // each element's type. ToList hands the DTO a finished list.
                sessionStateDto.Sessions = sessionState.Sessions.Select(ConvertToDto).ToList();
            }

            return sessionStateDto;
        }

        public static SessionResultDto ConvertToDto(SessionResult sessionResults)
        {
            return new SessionResultDto()
            {
                Status = ConvertToDto(sessionResults.Status)
            };
        }

        public static SessionResultStatusDto ConvertToDto(SessionResultStatus sessionResultStatus)
        {
            switch (sessionResultStatus)
            {
                case SessionResultStatus.Success:
                    return SessionResultStatusDto.Success;
                case SessionResultStatus.Partial:
                    return SessionResultStatusDto.Partial;
                case SessionResultStatus.Failure:
                    return SessionResultStatusDto.Failure;
                case SessionResultStatus.InProgress:
                    return SessionResultStatusDto.InProgress;
                case SessionResultStatus.Empty:
                    return SessionResultStatusDto.Empty;
                // An unrecognised status is reported as Empty, for example a value that exists in
                // SessionResultStatus but has no case in this switch.
                default:
                    Tracer.WriteWarning("Unknown SessionResultStatus value: {0}", sessionResultStatus);
                    return SessionResultStatusDto.Empty;
            }
        }

        public static EnumerationResultTypeDto ConvertToDto(EnumerationType enumerationType)
        {
            switch (enumerationType)
            {
                case EnumerationType.Full:
                    return EnumerationResultTypeDto.Full;
                case EnumerationType.Partial:
                    return EnumerationResultTypeDto.Partial;
                case EnumerationType.Failed:
                    return EnumerationResultTypeDto.Failed;
                case EnumerationType.Unsupported:
                    return EnumerationResultTypeDto.Unsupported;
                // An unrecognised enumeration type is reported as Unsupported rather than as Full,
                // Partial or Failed.
                default:
                    Tracer.WriteWarning("Unknown EnumerationType value: {0}", enumerationType);
                    return EnumerationResultTypeDto.Unsupported;
            }
        }

        /// <summary>
        /// Copies fields straight across. LaunchIca is created only when the model has a launch
        /// URL, so a session without one gets a null LaunchIca.
        /// </summary>
        public static SessionDto ConvertToDto(Session session)
        {
            SessionDto newSession = new SessionDto()
            {
                Id = session.Id,
                ServerType = session.ServerType,
                LaunchIca =
                    session.LaunchIcaUrl == null ? null : new LaunchIcaDto { Url = session.LaunchIcaUrl },
                InitialApp = session.InitialApp,
                InitialAppResourceAggregated = session.InitialAppResourceAggregated,
                InitialAppResourceId = session.InitialAppResourceId,
                PublisherName = session.PublisherName,
            };

            return newSession;
        }
    }
}
