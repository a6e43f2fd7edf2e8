/*
 * Read-model response type with no members of its own; it only passes a response id and version
 * number to ResponseBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.DeviceLogExecutions;

public class DeviceLogExecution : ResponseBase
{
    public DeviceLogExecution(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }
}
