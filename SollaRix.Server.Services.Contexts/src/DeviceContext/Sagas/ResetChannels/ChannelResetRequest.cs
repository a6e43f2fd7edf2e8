/*
 * Per-channel state kept by the reset saga: ResponseId is the channel id, DeviceId its device, and
 * the two flags mark a pending reset and whether the channel is available.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ResetChannels;

public class ChannelResetRequest : ResponseBase
{
    public ChannelResetRequest(Guid responseId, long versionNumber = 0) : base(responseId, versionNumber)
    {
    }

    public Guid DeviceId         { get; set; }
    public bool ResetRequested   { get; set; }
    public bool ChannelAvailable { get; set; }
}
