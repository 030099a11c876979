/*
 * WCF contract for reading and editing notification settings: basic tactics, general connections,
 * roles and schedules. List reads take a user id as RequestParameter<string> and wrap the data in
 * a RuntimeResponse inside a GenericResult. Single-item reads and all writes take a MobileRequest.
 * Writes return a plain GenericResult.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.DTOs;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Dispatcher.Contracts.NotificationSettings;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts
{
    [ServiceContract]
    public interface INotificationSettingCallbackService
    {
        [OperationContract] Task<GenericResult<RuntimeResponse<List<BasicTacticDto>>>> GetAllBasicTactics(RequestParameter<string> userId);

        /// <summary>
        /// Returns KeyName pairs, a shorter list than the full DTOs from GetAllBasicTactics.
        /// </summary>
        [OperationContract] Task<GenericResult<RuntimeResponse<List<KeyName>>>> GetBasicTacticNames(RequestParameter<string> userId);

        /// <summary>
        /// Unlike the list reads, this takes a MobileRequest holding the tactic's Guid.
        /// </summary>
        [OperationContract] Task<GenericResult<RuntimeResponse<BasicTacticDto>>> GetBasicTactic(MobileRequest<Guid> id);

        [OperationContract] Task<GenericResult<RuntimeResponse<List<GeneralConnectionDto>>>> GetAllGeneralConnections(RequestParameter<string> userId);

        [OperationContract] Task<GenericResult<RuntimeResponse<List<RoleDto>>>> GetAllRoles(RequestParameter<string> userId);

        [OperationContract] Task<GenericResult<RuntimeResponse<List<ScheduleDto>>>> GetAllSchedule(RequestParameter<string> userId);

        [OperationContract] Task<GenericResult> UpdateBasicTactic(MobileRequest<BasicTacticDto> request);

        [OperationContract] Task<GenericResult> UpdateConnectionInfo(MobileRequest<GeneralConnectionDto> request);

        [OperationContract] Task<GenericResult> AddBasicTactic(MobileRequest<BasicTacticDto> request);

        /// <summary>
        /// Removals pass only a Guid, while adds and updates pass the whole DTO.
        /// </summary>
        [OperationContract] Task<GenericResult> RemoveBasicTactic(MobileRequest<Guid> basicTacticId);

        [OperationContract] Task<GenericResult> AddConnectionInfo(MobileRequest<GeneralConnectionDto> request);

        [OperationContract] Task<GenericResult> RemoveConnectionInfo(MobileRequest<Guid> connectionId);

        /// <summary>
        /// Takes no argument, so the call names no connection to test.
        /// </summary>
        [OperationContract] Task<GenericResult> TestConnection();
    }
}
