/*
 * Immutable record holding one color string; record equality compares two visuals by that string.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.LineVisuals;

public record ComparableLineVisual(string HexColor)
{
}
