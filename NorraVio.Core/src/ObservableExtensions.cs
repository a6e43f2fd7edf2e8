using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using NorraVio.Core.Results;

namespace NorraVio.Core;

/// <summary>
/// Rx operators that turn exceptions into failed results, so one failing item does not end the
/// subscription.
/// </summary>
public static class ObservableExtensions
{
    public static IObservable<Result<TResult>> SelectTry<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> selector, string description = "SelectTry")
    {
        return source.Select(item =>
        {
            try
            {
                return Result.Ok(selector(item));
            }
            catch (Exception e)
            {
                return Result.Fail<TResult>(e, "Failed " + description);
            }
        });
    }

    /// <summary>
    /// Runs onNext for each successful item; an exception turns that item into a failed result.
    /// </summary>
    public static IObservable<Result<TSource>> DoResult<TSource>(this IObservable<Result<TSource>> source, Action<TSource> onNext, string description = "DoResult")
    {
        return source.Select(result =>
        {
            if (result.HasError)
            {
                return result;
            }

            try
            {
                onNext(result.Value!);
                return result;
            }
            catch (Exception e)
            {
                return Result.Fail<TSource>(e, "Failed " + description);
            }
        });
    }

    /// <summary>
    /// Runs action for each successful item, one at a time in source order.
    /// </summary>
    public static IObservable<Result<Unit>> SelectResultAsync<T>(this IObservable<Result<T>> source, Func<T, Task> action, string description = "SelectResultAsync")
    {
        return source.Select(result => Observable.FromAsync(async () =>
        {
            if (result.HasError)
            {
                return new Result<Unit> { ErrorReason = result.ErrorReason };
            }

            try
            {
                await action(result.Value!).ConfigureAwait(false);
                return Result.Ok(Unit.Default);
            }
            catch (Exception e)
            {
                return Result.Fail<Unit>(e, "Failed " + description);
            }
        })).Concat();
    }

    /// <summary>
    /// Logs failed results and errors of the sequence with the description.
    /// </summary>
    public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, ILogger logger, string description = "Failed observable - SubscribeResult")
    {
        return source.SubscribeResult(_ => { }, logger, description);
    }

    /// <summary>
    /// Hands each successful value to onNext; failed results, exceptions from onNext and errors of
    /// the sequence are logged with the description.
    /// </summary>
    public static IDisposable SubscribeResult<T>(this IObservable<Result<T>> source, Action<T> onNext, ILogger logger, string description = "SubscribeResult")
    {
        return source.Subscribe(result =>
            {
                if (result.HasError)
                {
                    logger.LogError("{Description}: {Reason}", description, result.ErrorReason);
                    return;
                }

                try
                {
                    onNext(result.Value!);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "{Description}", description);
                }
            },
            e => logger.LogError(e, "{Description}", description));
    }
}
