using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;


/// <summary>
/// Pipeline Message that contains the current measurement readings from the DM3063 multimeters
/// </summary>
public sealed record MultimeterPipelineMessage : IPipelineMessage
{
    /// <summary>Voltage provided to Line 1 and 2 simultaneously</summary>
    public decimal V12 { get; init; } = new();

    /// <summary>Voltage provided to Line 1</summary>
    public decimal V1R { get; init; } = new();

    /// <summary>Voltage provided to Line 2</summary>
    public decimal V2R { get; init; } = new();

    /// <summary>Ampere of Line 1 and Line 2 combined</summary>
    public decimal I12 { get; init; } = new();

    /// <summary>Ampere consumed by Line 1</summary>
    public decimal I1R { get; init; } = new();

    /// <summary>Ampere consumed by Line 2</summary>
    public decimal I2R { get; init; } = new();

    /// <summary>
    /// Message ID for internal tracking purposes in the pipeline
    /// </summary>
    public Guid EventId { get; set; }

    /// <summary>
    /// creation datetimestamp
    /// </summary>
    public DateTimeOffset Created { get; set; }
}
