/*
 * Holds the display settings of one chart axis as a mutable record. The copy constructor copies
 * every property and is what the record's `with` expressions go through. RedrawComparer compares
 * axes on AxisId, Invert, Absolute, Log, Unit and DataType only. ResolvedName, Format and
 * InitialVisibleRange do not affect its result.
 */
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Domain.Common.Contract.Charts;
public record ChartAxisDto
{
    /// <summary>
    /// [SetsRequiredMembers] lets this constructor count as setting the four required strings, so
    /// callers need no object initializer for them.
    /// </summary>
    [SetsRequiredMembers]
    protected ChartAxisDto(ChartAxisDto original)
    {
        AxisId = original.AxisId;
        Invert = original.Invert;
        Absolute = original.Absolute;
        Log = original.Log;
        ResolvedName = original.ResolvedName;
        Unit = original.Unit;
        DataType = original.DataType;
        Format = original.Format;
        InitialVisibleRange = original.InitialVisibleRange;
    }

    public ChartAxisDto()
    {
        // AxisId is not marked required, so it starts as an empty string rather than null.
        AxisId = string.Empty;
    }

    public static IEqualityComparer<ChartAxisDto> RedrawComparer { get; } =
        new ChartAxisRedrawComparer();


    public string AxisId { get; set; }

    public bool Invert { get; set; }

    public bool Absolute { get; set; }

    public bool Log { get; set; }

    public required string ResolvedName { get; set; }

    public required string Unit { get; set; }

    public required string DataType { get; set; }

    public required string Format { get; set; }

    public ChartAxisVisibleRangeDto? InitialVisibleRange { get; set; }

    private sealed class ChartAxisRedrawComparer : IEqualityComparer<ChartAxisDto>
    {
        public bool Equals(ChartAxisDto? x, ChartAxisDto? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // An instance of a derived record never equals a base instance, even with matching
            // fields.
            if (x.GetType() != y.GetType()) return false;
            return x.AxisId == y.AxisId
                   && x.Invert == y.Invert
                   && x.Absolute == y.Absolute
                   && x.Log == y.Log
                   && x.Unit == y.Unit
                   && x.DataType == y.DataType;
        }

        public int GetHashCode(ChartAxisDto obj)
        {
            // Hashes exactly the fields Equals compares, so axes that compare equal hash equally.
            return HashCode.Combine(obj.AxisId, obj.Invert, obj.Absolute, obj.Log, obj.Unit,
                obj.DataType);
        }
    }
}
