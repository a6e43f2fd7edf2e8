/*
 * Runs an async function for each item of an observable, either one call at a time in arrival
 * order (Concat) or overlapping (Merge, optionally capped). FromAsync does not call the function
 * until its inner observable is subscribed. Concat therefore starts each task only after the
 * previous one completes, while Merge starts them as items arrive. The Subscribe variants attach
 * an empty observer and return the subscription, and disposing it stops further calls.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace NorraVio.Core.Extensions;

public static class AsyncExtensions
{
    /// <summary>
    /// The item value is discarded, so each item only triggers another call whose result is
    /// emitted.
    /// </summary>
    public static IObservable<T> ExecuteAsync<T>(this IObservable<T> source, Func<Task<T>> onNextAsync)
    {
        return source.Select(_ => Observable.FromAsync(onNextAsync)).Concat();
    }

    public static IObservable<T2> ExecuteAsync<T, T2>(this IObservable<T> source, Func<T, Task<T2>> onNextAsync)
    {
        return source.Select(item => Observable.FromAsync(() => onNextAsync(item))).Concat();
    }

    public static IObservable<T> ExecuteAsyncConcurrent<T>(this IObservable<T> source, Func<Task<T>> onNextAsync)
    {
        return source.Select(_ => Observable.FromAsync(onNextAsync)).Merge();
    }

    public static IObservable<T> ExecuteAsyncConcurrent<T>(this IObservable<T> source, Func<Task<T>> onNextAsync, int maxConcurrent)
    {
        // With maxConcurrent 2 and five quick items, three calls stay queued until a running one
        // completes.
        return source.Select(_ => Observable.FromAsync(onNextAsync)).Merge(maxConcurrent: maxConcurrent);
    }

    public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<T, Task> onNextAsync)
    {
        return source.Select(number => Observable.FromAsync(() => onNextAsync(number))).Concat().Subscribe();
    }

    public static IDisposable SubscribeAsync<T>(this IObservable<T> source, Func<Task> onNextAsync)
    {
        return source.Select(_ => Observable.FromAsync(onNextAsync)).Concat().Subscribe();
    }

    public static IDisposable SubscribeAsyncConcurrent<T>(this IObservable<T> source, Func<Task> onNextAsync)
    {
        return source.Select(_ => Observable.FromAsync(onNextAsync)).Merge().Subscribe();
    }

    public static IDisposable SubscribeAsyncConcurrent<T>(this IObservable<T> source, Func<Task> onNextAsync, int maxConcurrent)
    {
        return source.Select(_ => Observable.FromAsync(onNextAsync)).Merge(maxConcurrent: maxConcurrent).Subscribe();
    }
}
