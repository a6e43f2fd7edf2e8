/*
 * Adapts a stream catch-up subscription handler into an IObservable of catch-up events. Subscribe
 * registers callbacks on the handler that turn data, position, going-live and footer notifications
 * into event objects pushed to the observer. It then starts the handler on a background task from
 * the stored save point, stream id, name and buffer span. Disposing the returned handle stops the
 * handler and registers null callbacks.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution.SeriesCatchupWrapper;

public class ObservableWrapperStreamCatchupSubscriptionHandler : IObservable<ICatchupEvent>
{
    private readonly IStreamCatchupSubscriptionHandler _handler;
    private readonly PositionSavePoint _fromPoint;
    private readonly Guid _streamId;
    private readonly string _name;
    private readonly TimeSpan _timeSpanToBuffer;
    /// <summary>
    /// Becomes true when the live callback runs; after that, position callbacks stop emitting
    /// progress percentages.
    /// </summary>
    private bool _isLive;

    public ObservableWrapperStreamCatchupSubscriptionHandler(IStreamCatchupSubscriptionHandler handler, PositionSavePoint fromPoint, Guid streamId, string name, TimeSpan timeSpanToBuffer = default)
    {
        _handler = handler;
        _fromPoint = fromPoint;
        _streamId = streamId;
        _name = name;
        _timeSpanToBuffer = timeSpanToBuffer;
    }


    public IDisposable Subscribe(IObserver<ICatchupEvent> observer)
    {
        // The callbacks are passed in the order of RegisterAsync's parameters; the third and
        // fourth do nothing.
        _handler.RegisterAsync(i =>
            {
                observer.OnNext(new DataCatchupEvent(i));
                return Task.CompletedTask;
            },
            i =>
            {
                observer.OnNext(new PositionCatchupEvent(i));
                var position = i.Position.Value;
                // Progress is emitted only while catching up, and only when events are available,
                // which keeps the divisor nonzero. For example, position 50 with 200 events
                // available gives 100 * 50 / 200 = 25.
                if (_isLive == false && position < _handler.NumberOfEventsAvailable && _handler.NumberOfEventsAvailable > 0)
                    observer.OnNext(new TransferringCatchupEvent(100 * position / _handler.NumberOfEventsAvailable));
                return Task.CompletedTask;
            },
            () => Task.CompletedTask,
            () => Task.CompletedTask,
            () =>
            {
                // Set before reporting 100 percent so that any later position callback sends no
                // further progress.
                _isLive = true;
                observer.OnNext(new TransferringCatchupEvent(100));
                observer.OnNext(new LiveCatchupEvent());
                return Task.CompletedTask;
            },
            i =>
            {
                // The footer check is forwarded only when the processed count has reached the
                // available count.
                if (_handler.NumberOfEventsProcessed == _handler.NumberOfEventsAvailable) observer.OnNext(new CheckFooterCatchupEvent(i));
                return Task.CompletedTask;
            });
        // Starting runs in the background so Subscribe returns at once; a failure in StartAsync is
        // passed to the observer through OnError.
        Task.Run(async () =>
        {
            try
            {
                await _handler.StartAsync(_fromPoint, _streamId, _name, _timeSpanToBuffer).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
            }
        });
        return Disposable.Create(() =>
        {
            _handler.Stop();
            _handler.RegisterAsync(null, null, null, null, null, null);
        });
    }
}
