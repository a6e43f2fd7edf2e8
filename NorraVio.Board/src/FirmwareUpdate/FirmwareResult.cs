/*
 * Outcome of a firmware step, holding Value or Exception, with HasError true exactly when
 * Exception is set. AsFailedResultOf leaves Value at its default.
 */
namespace NorraVio.Board.FirmwareUpdate;

public struct FirmwareResult<T>
{
    public bool HasError => Exception is not null;
    public required T Value { get; init; }
    public required Exception? Exception { get; init; }
}

public static class FirmwareResultExtensions
{
    public static FirmwareResult<T> AsResult<T>(this T from)
    {
        return new FirmwareResult<T> {Value = from, Exception = null};
    }

    public static FirmwareResult<T> AsFailedResultOf<T>(this Exception from)
    {
        return new FirmwareResult<T> {Value = default!, Exception = from};
    }
}
