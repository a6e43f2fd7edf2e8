/*
 * Pipeline message that holds a status entry per channel; Channels starts as an empty mutable
 * list, so callers can add entries without checking for null.
 */
using NorraVio.Controller.Collections.Dto;
using NorraVio.Infrastructure.Pipeline;
using System;
using System.Collections.Generic;

namespace NorraVio.Infrastructure.Messages;

public sealed record ChannelInfoMessage : IPipelineMessage
{
    public ChannelInfoMessage()
    {
    }

    public IList<ChannelStatusDto> Channels { get; set; } = new List<ChannelStatusDto>();

    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
