/*
 * A read-model entry whose response id marks a channel that device sync events may update.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncDeviceToChannel;

public class SyncDeviceChannel : ResponseBase
{
    public SyncDeviceChannel(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }
}
