/*
 * Record pairing a text header with its payload.
 */
using System;

using Appccelerate.StateMachine;
using System.Reactive.Linq;

using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Board.Messages;

/// <summary>
/// It is internal and is not an IBoardMessage, and each new instance gets its own fresh event id
/// and local creation time.
/// </summary>
sealed record HeaderPayloadMessage
{
    public string Header { get; set; } = string.Empty;
    public string Payload { get; set; } = string.Empty;
    public Guid EventId { get; set; } = Guid.NewGuid();
    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
