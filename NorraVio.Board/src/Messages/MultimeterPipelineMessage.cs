/*
 * Board message holding one set of multimeter voltage and current values as decimals, fixed at
 * creation through init.
 */
using NorraVio.Hardware.HardwareCommunications;
using System;

namespace NorraVio.Board.Messages;

public sealed record MultimeterPipelineMessage : IBoardMessage
{
    public  decimal V12 { get; init; }

    public  decimal V1R { get; init; }

    public  decimal V2R { get; init; }

    public  decimal I12 { get; init; }

    public  decimal I1R { get; init; }

    public  decimal I2R { get; init; }
    /// <summary>
    /// These metadata properties stay settable after construction, unlike the readings.
    /// </summary>
    public Guid EventId { get; set; }
    public DateTimeOffset Created { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
