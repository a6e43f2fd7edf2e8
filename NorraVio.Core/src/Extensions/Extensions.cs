using System;
using System.Reactive.Disposables;

namespace NorraVio.Core.Extensions;

public static class Extensions
{
    /// <summary>
    /// Disposes the item with another using composite disposable.
    /// </summary>
    public static void DisposeWith(this IDisposable itemToDispose, CompositeDisposable compositeDisposable)
    {
        // The item is disposed along with the composite; if the composite is already disposed, Add
        // disposes it at once.
        compositeDisposable.Add(itemToDispose);
    }

    /// <summary>
    /// Unix time in seconds with the milliseconds as decimals, e.g. 1700000000.123.
    /// </summary>
    public static decimal ToUnixTimeSecondsWithMilliseconds(this DateTimeOffset dateTime) => dateTime.ToUnixTimeMilliseconds() / 1000.0m;

    /// <summary>
    /// Temperatures closer than a thousandth of a degree count as the same.
    /// </summary>
    public static bool IsSameTemperature(this double temp1, double temp2) => Math.Abs(temp1 - temp2) < 0.001;
}
