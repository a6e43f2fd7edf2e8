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
}
