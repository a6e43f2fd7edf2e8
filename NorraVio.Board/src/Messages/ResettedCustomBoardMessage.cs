/*
 * Defines board messages for a channel reset with a reason, a changed state description for the
 * GUI, and system usage statistics.
 */
using NorraVio.Hardware.HardwareCommunications;
using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Board.Messages;

public sealed record ResettedCustomBoardMessage : IBoardMessage
{
    /// <summary>
    /// Known values for Reason; the record itself accepts any string.
    /// </summary>
    public const string ReasonStopCurrentScript = "StopAndNext";
    public const string ReasonAbortCurrentScript = "AbortAndNext";

    //to declare during (manual) logging the script is aborted because of this failure
    public const string ReasonChannelHeartbeatFailedScript = "HeartbeatFailed";
    public ChannelTag ChannelTag { get; set; }
    /// <summary>
    /// Must be set in the object initializer; required makes omitting it a compile error.
    /// </summary>
    public required string Reason { get; set; }
}

//Message to signal that the Gui should be updated
public sealed record StateDescriptionChangedMessage : IBoardMessage
{
    private readonly string _StateDescription;

    public StateDescriptionChangedMessage(string StateDescription)
    {
        _StateDescription = StateDescription;
    }

    public string StateDescription
    {
        get
        {
            return _StateDescription;
        }
        // An init accessor may assign the readonly field, so a with expression can replace the
        // description.
        init
        {
            _StateDescription = value;
        }
    }

    public ChannelTag ChannelTag { get; set; }

    public void Deconstruct(out string StateDescription)
    {
        StateDescription = this.StateDescription;
    }
}

public sealed record SystemStatisticsMessage : IBoardMessage
{
    public decimal CpuUtilisation { get; set; }
    public decimal RamUtilisation { get; set; }
    public decimal HddUtilisation { get; set; }
    public decimal CpuTemperature { get; set; }

    /// <summary>
    /// Unlike PositionInStreamMessage, EventId and Created get no defaults and stay empty unless
    /// set.
    /// </summary>
    public Guid EventId { get; set; }

    public DateTimeOffset Created { get; set; }
    public ChannelTag ChannelTag { get; set; }
}
