/*
 * Wraps Rx pipelines so that failures become Result values instead of ending the stream.
 * SelectTry, WhereTry and DoTry lift plain items into Result, and the Result variants skip their
 * work for failed results and forward them, so a chain keeps going after one element fails. The
 * async variants run each item's task through FromAsync and Concat, one at a time and in arrival
 * order. SubscribeResult and LogFailedResult sit at the end of a chain to log failed results, and
 * CatchLogAndIgnore turns an error into quiet completion.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Tools.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Extensions
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Rx Catch ends the source subscription, so after one exception is logged the sequence
        /// completes empty and later source items are not delivered.
        /// </summary>
        public static IObservable<T> CatchLogAndIgnore<T>(this IObservable<T> source, ILogger logger, string hint)
        {
            return source.Catch<T, Exception>(e =>
            {
                logger.LogError(e, "Unhandled exception in observable, note: {Hint}", hint);
                return Observable.Empty<T>();
            });
        }

        /// <summary>
        /// Passes every result through unchanged and logs only the failed ones, with their
        /// exception and reason.
        /// </summary>
        public static IObservable<Result<T>> LogFailedResult<T>(this IObservable<Result<T>> source, ILogger logger)
        {
            return source.Do(result =>
            {
                if (result.HasError) logger.LogError(result.Exception, "{Reason}", result.ErrorReason);
            });
        }

        public static IObservable<Result<Unit>> SelectTryAsync<T>(this IObservable<T> source, Func<T, Task> action, string description = "SelectTryAsync")
        {
            // Each item becomes a deferred FromAsync observable, and Concat subscribes to the next
            // one only after the previous completes. With items 1, 2 and 3, action(2) starts only
            // once action(1)'s task has finished, and the output order matches the input order.
            return source
                .Select(item => Observable.FromAsync(async () =>
                {
                    // An exception from the action, whether thrown synchronously or from the
                    // awaited task, becomes a failed Result, so the action never puts the stream
                    // itself into an error state.
                    try
                    {
                        await action(item).ConfigureAwait(false);
                        return Result.Ok(Unit.Default);
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<Unit>(ex, "Failed " + description);
                    }
                }))
                .Concat();
        }

        /// <summary>
        /// Uses the same sequential scheme as the Unit overload, but carries the task's value in
        /// the Ok result.
        /// </summary>
        public static IObservable<Result<TResult>> SelectTryAsync<T, TResult>(this IObservable<T> source, Func<T, Task<TResult>> action, string description = "SelectTryAsync")
        {
            return source
                .Select(item => Observable.FromAsync(async () =>
                {
                    try
                    {
                        return Result.Ok(await action(item).ConfigureAwait(false));
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TResult>(ex, "Failed " + description);
                    }
                }))
                .Concat();
        }

        public static IObservable<Result<Unit>> SelectResultAsync<T>(this IObservable<Result<T>> source, Func<T, Task> action, string description ="SelectResultAsync")
        {
            return source
                .Select(result => Observable.FromAsync(async () =>
                {
                    // A failed input skips the action and yields a new failure that keeps the
                    // original exception, with a reason built from the description and the earlier
                    // reason, for example "Failed SelectResultAsync because of X ".
                    if (result.HasError) return Result.Fail<Unit>(result.Exception, $"Failed {description} because of {result.ErrorReason} ");

                    try
                    {
                        await action(result.Value).ConfigureAwait(false);
                        return Result.Ok(Unit.Default);
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<Unit>(ex, "Failed " + description);
                    }
                }))
                .Concat();
        }

        /// <summary>
        /// Typed counterpart of the overload above, with the same failure forwarding and sequential
        /// execution.
        /// </summary>
        public static IObservable<Result<TResult>> SelectResultAsync<T, TResult>(this IObservable<Result<T>> source, Func<T, Task<TResult>> action, string description = "SelectResultAsync")
        {
            return source
                .Select(result => Observable.FromAsync(async () =>
                {
                    if (result.HasError) return Result.Fail<TResult>(result.Exception, $"Failed {description} because of {result.ErrorReason} ");

                    try
                    {
                        return Result.Ok(await action(result.Value).ConfigureAwait(false));
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TResult>(ex, "Failed " + description);
                    }
                }))
                .Concat();
        }

        public static IObservable<Result<TSource>> WhereTry<TSource>(this IObservable<TSource> source, Func<TSource, bool> predicate, string description = "WhereTry")
        {
            return source
                .Select(item =>
                {
                    try
                    {
                        // Rejected items map to a default nullable marker that the Where below
                        // drops, so only accepted items and predicate exceptions reach the output,
                        // the exceptions as failures.
                        if (!predicate(item)) return default(Result<TSource>?);
                        return Result.Ok(item);
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TSource>(ex, "Failed " + description);
                    }
                })
                .Where(result => result.HasValue)
                .Select(result => result.Value);
        }

        public static IObservable<Result<TSource>> WhereResult<TSource>(this IObservable<Result<TSource>> source, Func<TSource, bool> predicate, string description = "WhereResult")
        {
            return source
                .Select(result =>
                {
                    try
                    {
                        // Failures return before the predicate is called, so a failed result is
                        // never filtered out.
                        if (result.HasError) return result;
                        if (!predicate(result.Value)) return default(Result<TSource>?);
                        return result;
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TSource>(ex, "Failed " + description);
                    }
                })
                .Where(item => item.HasValue)
                .Select(item => item.Value);
        }

        /// <summary>
        /// Every item is passed to the selector, and an exception becomes a failed Result for that
        /// item only while later items are still processed.
        /// </summary>
        public static IObservable<Result<TResult>> SelectTry<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> selector, string description = "SelectTry")
        {
            return source
                .Select(item =>
                {
                    try
                    {
                        return Result.Ok(selector(item));
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TResult>(ex, "Failed " + description);
                    }
                });
        }

        public static IObservable<Result<TResult>> SelectResult<TSource, TResult>(this IObservable<Result<TSource>> source, Func<TSource, TResult> selector, string description = "SelectResult")
        {
            return source
                .Select(result =>
                {
                    // The incoming exception and reason are forwarded unchanged, without this
                    // step's description.
                    if (result.HasError) return Result.Fail<TResult>(result.Exception, result.ErrorReason);

                    try
                    {
                        return Result.Ok(selector(result.Value));
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TResult>(ex, "Failed " + description);
                    }
                });
        }

        /// <summary>
        /// If onNext throws, the item is replaced by a failure, so its value does not continue down
        /// the chain.
        /// </summary>
        public static IObservable<Result<TSource>> DoTry<TSource>(this IObservable<TSource> source, Action<TSource> onNext, string description = "DoTry")
        {
            return source
                .Select(item =>
                {
                    try
                    {
                        onNext(item);
                        return Result.Ok(item);
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TSource>(ex, "Failed " + description);
                    }
                });
        }

        public static IObservable<Result<TSource>> DoResult<TSource>(this IObservable<Result<TSource>> source, Action<TSource> onNext, string description = "DoResult")
        {
            return source
                .Select(result =>
                {
                    try
                    {
                        // A failed result skips onNext and is passed on as it is.
                        if (result.HasError) return result;
                        onNext(result.Value);
                        return result;
                    }
                    catch (Exception ex)
                    {
                        return Result.Fail<TSource>(ex, "Failed " + description);
                    }
                });
        }

        /// <summary>
        /// Ignores the values of successful results and logs only failures and a terminal OnError,
        /// which ends the subscription.
        /// </summary>
        public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, ILogger logger)
        {
            return source
                .Subscribe(result =>
                    {
                        if (result.HasError) logger.LogError(result.Exception, "{Reason}", result.ErrorReason);
                    },
                    e => logger.LogError(e, "Failed observable - SubscribeResult"));
        }

        public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, Action<T> onNext, ILogger logger, string description = "SubscribeResult")
        {
            return source
                .Subscribe(result =>
                {
                    if (result.HasError)
                    {
                        logger.LogError(result.Exception, "{Reason}", result.ErrorReason);
                        return;
                    }

                    // An exception from onNext is logged here rather than escaping the Subscribe
                    // callback, so later values keep being handled.
                    try
                    {
                        onNext(result.Value);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed {Description}", description);
                    }
                },
                    e => logger.LogError(e, "Failed observable - SubscribeResult"));
        }
    }
}
