using System.Reactive;
using System.Reactive.Linq;
using NorraVio.Core.Results;

namespace NorraVio.Core.Extensions;

public static class ObservableExtensions
{
    /// <summary>
    /// Runs the selector for each item, one at a time in source order; an exception turns that
    /// item into a failed result instead of ending the subscription.
    /// </summary>
    public static IObservable<Result<TResult>> SelectTryAsync<TSource, TResult>(this IObservable<TSource> source, Func<TSource, Task<TResult>> selector, string description = "SelectTryAsync")
    {
        return source.Select(item => Observable.FromAsync(async () =>
        {
            try
            {
                return Result.Ok(await selector(item).ConfigureAwait(false));
            }
            catch (Exception e)
            {
                return Result.Fail<TResult>(e, "Failed " + description);
            }
        })).Concat();
    }

    public static IObservable<Result<Unit>> SelectTryAsync<T>(this IObservable<T> source, Func<T, Task> action, string description = "SelectTryAsync")
    {
        return source.SelectTryAsync(async item =>
        {
            await action(item).ConfigureAwait(false);
            return Unit.Default;
        }, description);
    }
}
