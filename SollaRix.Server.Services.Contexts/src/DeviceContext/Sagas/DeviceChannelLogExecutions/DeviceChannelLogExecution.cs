/*
 * Holds a device id alongside the response id and version number handed to ResponseBase; the
 * constructor sets DeviceId after the base call.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.DeviceChannelLogExecutions;

using System;
using Server.Contract.Infrastructure.Queries;

public class DeviceChannelLogExecution : ResponseBase
{
    public DeviceChannelLogExecution(Guid responseId, long versionNumber, Guid deviceId) : base(
        responseId,
        versionNumber)
    {
        this.DeviceId = deviceId;
    }

    public Guid DeviceId { get; set; }
}
