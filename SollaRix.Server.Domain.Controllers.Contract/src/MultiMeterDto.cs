/*
 * Carries a multimeter reading as a server DTO: six settable decimal values, four nullable
 * doubles, an id and an UpdatedOn timestamp.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract;

public record MultiMeterDto : IServerDto
{
    public Guid Id { get; set; }

    public decimal I12 { get; set; }

    public decimal I1R { get; set; }

    public decimal I2R { get; set; }

    public decimal V12 { get; set; }

    public decimal V1R { get; set; }

    public decimal V2R { get; set; }

    /// <summary>
    /// The four nullable doubles are init-only, unlike the decimals, and are null when not given.
    /// </summary>
    public double? Dilation { get; init; }

    public double? Force { get; init; }

    public double? Pressure { get; init; }

    public double? Frequency { get; init; }

    public DateTimeOffset UpdatedOn { get; set; }
}
