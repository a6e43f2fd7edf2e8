using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Utils.Common.Extensions
{
    public static class ObservableExtensions
    {
        public static IObservable<T> CatchLogAndIgnore<T>(this IObservable<T> source, ILogger logger, string hint)
        {
            // Any exception ends the sequence quietly with completion after logging. Later source
            // values are lost because the source subscription is gone.
            return source.Catch<T, Exception>(e =>
            {
                logger.LogError(e, "Unhandled exception in observable, note: {Hint}", hint);
                return Observable.Empty<T>();
            });
        }

        public static IObservable<Result<T>> LogFailedResult<T>(this IObservable<Result<T>> source, ILogger logger)
        {
            return source.Do(result =>
            {
                logger.LogResultIfHasError(result);
            });
        }

        public static void LogResultIfHasError<T>(this ILogger logger, Result<T> result)
        {
            // Logs one entry per reason message, each with its own exception and context, so a
            // chained failure produces several log lines.
            if (result.HasError)
            {
                foreach (var reasonMessage in result.ErrorReason.Messages)
                {
                    logger.LogError(reasonMessage.Exception, "Reason: {Reason} Context Type: {ContextType} Context: {Context}", reasonMessage.Message, reasonMessage.ContextType, reasonMessage.Context);
                }
            }
        }



        /// <summary>
        /// Asynchronously projects each element of an observable sequence into a <see cref="Unit"/>, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="T">The type of the items in the source sequence.</typeparam>
        /// <param name="source">The observable sequence to project.</param>
        /// <param name="action">The action to perform for each item. The action receives an item from the source sequence and returns a <see cref="Task"/>.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the projection, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<Unit>> SelectTryAsync<T>(this IObservable<T> source, Func<T, Task> action, string description = "SelectTryAsync")
        {
            // Each item becomes a deferred async call. Concat runs them one at a time in source
            // order, so actions never overlap and results keep the order of the items.
            return source.Select(item => Observable.FromAsync(async () =>
            {
                // Exceptions from the action become failed results instead of errors on the
                // sequence, so one failing item does not end the subscription. ReasonException is
                // chained so its existing reasons are kept.
                try
                {
                    // ReSharper disable once MethodSupportsCancellation
                    await action(item).ConfigureAwait(false);

                    return Result.Ok(Unit.Default);
                }
                catch (ReasonException reasonException)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.ChainFail<Unit>(reasonException, description);
                }
                catch (Exception e)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.Fail<Unit>(e, "Failed " + description);
                }
            })).Concat();
        }

        /// <summary>
        /// Asynchronously projects each element of an observable sequence into a <see cref="TResult"/>, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="T">The type of the items in the source sequence.</typeparam>
        /// <typeparam name="TResult">The return value.</typeparam>
        /// <param name="source">The observable sequence to project.</param>
        /// <param name="action">The action to perform for each item. The action receives an item from the source sequence and returns a <see cref="Task"/>.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the projection, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<TResult>> SelectTryAsync<T, TResult>(this IObservable<T> source, Func<T, Task<TResult>> action, string description = "SelectTryAsync")
        {
            return source.Select(item => Observable.FromAsync(async () =>
            {
                try
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.Ok(await action(item).ConfigureAwait(false));
                }
                catch (ReasonException reasonException)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.ChainFail<TResult>(reasonException, description);
                }
                catch (Exception e)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.Fail<TResult>(e, "Failed " + description);
                }
            })).Concat();
        }

        /// <summary>
        /// Asynchronously projects each element of an observable sequence of <see cref="Result{TSource}"/> into a result of <see cref="Result{Unit}"/>, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="T">The type of the items in the source sequence.</typeparam>
        /// <param name="source">The observable sequence to project.</param>
        /// <param name="action">The action to perform for each item. The action receives an item from the source sequence and returns a <see cref="Task"/>.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the projection, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<Unit>> SelectResultAsync<T>(this IObservable<Result<T>> source, Func<T, Task> action, string description = "SelectResultAsync")
        {
            // An errored input result skips the action and is passed on as a chained failure,
            // keeping the stream going with the original reasons.
            return source.Select(result => Observable.FromAsync(async () =>
            {
                if (result.HasError)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.ChainFail<Unit, T>(result, "Failed " + description);
                }

                try
                {
                    // ReSharper disable once MethodSupportsCancellation
                    await action(result.Value).ConfigureAwait(false);

                    return Result.Ok(Unit.Default);
                }
                catch (ReasonException reasonException)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.ChainFail<Unit>(reasonException, description);
                }
                catch (Exception e)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    return Result.Fail<Unit>(e, "Failed " + description);
                }
            })).Concat();
        }

        /// <summary>
        /// Asynchronously projects each element of an observable sequence of <see cref="Result{TSource}"/> into a result of <see cref="Result{TResult}"/>, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="T">The type of the items in the source sequence.</typeparam>
        /// <typeparam name="TResult">The return value.</typeparam>
        /// <param name="source">The observable sequence to project.</param>
        /// <param name="action">The action to perform for each item. The action receives an item from the source sequence and returns a <see cref="Task"/>.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the projection, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<TResult>> SelectResultAsync<T, TResult>(this IObservable<Result<T>> source, Func<T, Task<TResult>> action, string description = "SelectResultAsync")
        {
            return source.Select(result => Observable.FromAsync(async () =>
                {
                    if (result.HasError)
                    {
                        // ReSharper disable once MethodSupportsCancellation
                        return Result.ChainFail<TResult, T>(result, "Failed " + description);
                    }

                    try
                    {
                        // ReSharper disable once MethodSupportsCancellation
                        return Result.Ok(await action(result.Value).ConfigureAwait(false));
                    }
                    catch (ReasonException reasonException)
                    {
                        // ReSharper disable once MethodSupportsCancellation
                        return Result.ChainFail<TResult>(reasonException, description);
                    }
                    catch (Exception e)
                    {
                        // ReSharper disable once MethodSupportsCancellation
                        return Result.Fail<TResult>(e, "Failed " + description);
                    }
                }))
                .Concat();
        }

        /// <summary>
        /// Filters the elements of an observable sequence based on a predicate, catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements in the source sequence.</typeparam>
        /// <param name="source">The observable sequence to filter.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence that contains elements from the input sequence that satisfy the condition.</returns>
        public static IObservable<Result<TSource>> WhereTry<TSource>(this IObservable<TSource> source, Func<TSource, bool> predicate, string description = "WhereTry")
        {
            // Items rejected by the predicate are mapped to null and removed. A predicate that
            // throws produces a failed result instead of dropping the item.
            return source
                .Select<TSource, Result<TSource>?>(item =>
                {
                    try
                    {
                        if (!predicate(item))
                        {
                            return null;
                        }

                        return Result.Ok(item);
                    }
                    catch (ReasonException reasonException)
                    {
                        return Result.ChainFail<TSource>(reasonException, description);
                    }
                    catch (Exception e)
                    {
                        return Result.Fail<TSource>(e, "Failed " + description);
                    }
                })
                .Where(result => result != null)
                .Select(result => result.Value);
        }

        /// <summary>
        /// Filters the elements of an observable sequence of <see cref="Result{TSource}"/> based on a predicate, catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements in the source sequence.</typeparam>
        /// <param name="source">The observable sequence to filter.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence that contains elements from the input sequence that satisfy the condition.</returns>
        public static IObservable<Result<TSource>> WhereResult<TSource>(this IObservable<Result<TSource>> source, Func<TSource, bool> predicate, string description = "WhereResult")
        {
            return source
                .Select<Result<TSource>, Result<TSource>?>(result =>
                {
                    try
                    {
                        // Errored results always pass the filter, so failures reach the subscriber
                        // rather than being silently dropped.
                        if (result.HasError)
                        {
                            return result;
                        }

                        if (!predicate(result.Value))
                        {
                            return null;
                        }

                        return result;
                    }
                    catch (ReasonException reasonException)
                    {
                        return Result.ChainFail<TSource>(reasonException, description);
                    }
                    catch (Exception e)
                    {
                        return Result.Fail<TSource>(e, "Failed " + description);
                    }
                })
                .Where(item => item != null)
                .Select(item => item.Value);
        }

        /// <summary>
        /// Asynchronously projects each element of an observable sequence into a <see cref="TResult"/>, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source sequence.</typeparam>
        /// <typeparam name="TResult">The return type.</typeparam>
        /// <param name="source">The observable sequence to project.</param>
        /// <param name="selector">The function to perform for each item. The action receives an item from the source sequence and returns an observable sequence.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the projection, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<TResult>> SelectTry<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> selector, string description = "SelectTry")
            => source.Select(item =>
            {
                try
                {
                    return Result.Ok(selector(item));
                }
                catch (ReasonException reasonException)
                {
                    return Result.ChainFail<TResult>(reasonException, description);
                }
                catch (Exception e)
                {
                    return Result.Fail<TResult>(e, "Failed " + description);
                }
            });

        /// <summary>
        /// Asynchronously projects each element of an observable sequence into a <see cref="TResult"/>, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source sequence.</typeparam>
        /// <typeparam name="TResult">The return type.</typeparam>
        /// <param name="source">The observable sequence to project.</param>
        /// <param name="selector">The function to perform for each item. The action receives an item from the source sequence and returns an observable sequence.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the projection, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<TResult>> SelectResult<TSource, TResult>(this IObservable<Result<TSource>> source, Func<TSource, TResult> selector, string description = "SelectResult")
            => source.Select(result =>
            {
                if (result.HasError)
                {
                    return Result.ChainFail<TResult, TSource>(result, "Failed " + description);
                }

                try
                {
                    return Result.Ok(selector(result.Value));
                }
                catch (ReasonException reasonException)
                {
                    return Result.ChainFail<TResult>(reasonException, description);
                }
                catch (Exception e)
                {
                    return Result.Fail<TResult>(e, "Failed " + description);
                }
            });

        /// <summary>
        /// Performs an action on each element of an observable sequence, catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source sequence.</typeparam>
        /// <param name="source">The observable sequence to act on.</param>
        /// <param name="onNext">The action to perform for each item. The action receives an item from the source sequence.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the action, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<TSource>> DoTry<TSource>(this IObservable<TSource> source, Action<TSource> onNext, string description = "DoTry")
            => source.Select(item =>
            {
                try
                {
                    onNext(item);
                    return Result.Ok(item);
                }
                catch (ReasonException reasonException)
                {
                    return Result.ChainFail<TSource>(reasonException, description);
                }
                catch (Exception e)
                {
                    return Result.Fail<TSource>(e, "Failed " + description);
                }
            });

        /// <summary>
        /// Performs an action on each element of an observable sequence of <see cref="Result{TSource}"/> where the result is Ok, 
        /// catching any exceptions and converting them to a Result type.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the source sequence.</typeparam>
        /// <param name="source">The observable sequence to act on.</param>
        /// <param name="onNext">The action to perform for each item. The action receives an item from the source sequence.</param>
        /// <param name="description">An optional description of the operation.</param>
        /// <returns>An observable sequence containing the results of the action, with each result wrapped in a <see cref="Result{TSource}"/> type.</returns>
        public static IObservable<Result<TSource>> DoResult<TSource>(this IObservable<Result<TSource>> source, Action<TSource> onNext, string description = "DoResult")
            => source.Select(result =>
            {
                try
                {
                    // The action only runs for Ok results, and the same result instance is
                    // returned, so this is a side effect without a projection.
                    if (result.HasError)
                    {
                        return result;
                    }
                    onNext(result.Value);
                    return result;
                }
                catch (ReasonException reasonException)
                {
                    return Result.ChainFail<TSource>(reasonException, description);
                }
                catch (Exception e)
                {
                    return Result.Fail<TSource>(e, "Failed " + description);
                }
            });

        public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, ILogger logger, string description = "Failed observable - SubscribeResult")
        {
            // Ok values are ignored here. Only failed results and terminal errors are logged.
            return source.Subscribe(
                result =>
                {
                    if (result.HasError)
                    {
                        Result<T> chainedResult = Result.ChainFail<T, T>(result, description);
                        logger.LogResultIfHasError(chainedResult);
                    }
                },
                e => { logger.LogError(e, "Error while: \"{Description}\"", description); });
        }

        public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, ILogger logger, Action onCompleted, string description = "Failed observable - SubscribeResult")
        {
            return source.Subscribe(
                result =>
                {
                    if (result.HasError)
                    {
                        Result<T> chainedResult = Result.ChainFail<T, T>(result, description);
                        logger.LogResultIfHasError(chainedResult);
                    }
                },
                e => { logger.LogError(e, "Error while: \"{Description}\"", description); }, onCompleted);
        }

        public static IDisposable SubscribeResult<T>(
            this IObservable<Result<T>> source, Action<T> onNext, ILogger logger,
            string description = "SubscribeResult")
        {
            // An error on the source sequence is logged by the OnError handler passed to
            // Subscribe. Exceptions from onNext are logged and swallowed, so the subscription
            // continues.
            return source.Subscribe(result =>
            {
                if (result.HasError)
                {
                    Result<T> chainedResult = Result.ChainFail<T, T>(result, description);
                    logger.LogResultIfHasError(chainedResult);
                    return;
                }

                try
                {
                    onNext(result.Value);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Failed {Description}", description);
                }
            },
            e => { logger.LogError(e, "Error while: \"{Description}\"", description); });

        }

        public static IObservable<TSource> FirstOrThrottle<TSource>(this IObservable<TSource> source, TimeSpan debounceDuration, TimeSpan resetDuration, IScheduler? scheduler = null)
        {
            scheduler ??= Scheduler.Default;

            // Each subscriber gets its own lock, pending timer, latest value and last emission
            // time, so separate subscriptions never share debounce state.
            return Observable.Create<TSource>(observer =>
            {
                object sync = new object();
                IDisposable? debounceDisposable = null;
                bool hasValue = false;

                TSource? latestValue = default;
                DateTimeOffset? lastEmissionTime = null;

                void CancelDebounce()
                {
                    debounceDisposable?.Dispose();
                    debounceDisposable = null;
                }

                // Only emits when a value has arrived since the last emission. Clearing hasValue
                // stops the same value from being sent twice, and lastEmissionTime restarts the
                // reset window.
                void EmitLatest()
                {
                    if (hasValue)
                    {
                        observer.OnNext(latestValue!);
                        hasValue = false;
                        lastEmissionTime = scheduler.Now;
                    }
                }

                void ScheduleDebounce()
                {
                    debounceDisposable?.Dispose();

                    // Each new value disposes the previous timer and starts a fresh one, so the
                    // trailing emission comes debounceDuration after the last value of a burst.
                    debounceDisposable = Scheduler.Schedule(scheduler, debounceDuration, () =>
                    {
                        // The timer runs on the scheduler, possibly on another thread, so it takes
                        // the same lock as the source callback before touching the shared state.
                        lock (sync)
                        {
                            EmitLatest();
                            CancelDebounce();
                        }
                    });
                }

                IDisposable sourceSubscription = source.Subscribe(
                    x =>
                    {
                        lock (sync)
                        {
                            latestValue = x;
                            hasValue = true;

                            // The first value, or the first value after at least resetDuration of
                            // quiet since the last emission, goes out at once. Example: with
                            // resetDuration of 5 s and the last emission at 10 s, a value at 16 s
                            // is emitted immediately, while a value at 12 s waits for the debounce
                            // timer.
                            if (lastEmissionTime == null || scheduler.Now - lastEmissionTime >= resetDuration)
                            {
                                EmitLatest();
                                CancelDebounce();
                            }

                            // A timer is scheduled even after an immediate emission. Because
                            // hasValue was cleared, the timer emits nothing unless another value
                            // arrives before it fires, so a burst yields its first and its last
                            // value.
                            ScheduleDebounce();
                        }
                    },
                    observer.OnError,
                    observer.OnCompleted);

                // Disposal cancels any pending timer under the lock, so no trailing value is
                // emitted after unsubscribe. A value still pending when the source completes is
                // not flushed, because OnCompleted is passed straight through.
                return new CompositeDisposable(sourceSubscription, Disposable.Create(sync,
                    s =>
                {
                    lock (s)
                    {
                        CancelDebounce();
                    }
                }));
            });
        }

    }
}
