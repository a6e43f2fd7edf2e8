/*
 * Feeds one live data stream to a list of publishers. StartAsync creates the event subject and a
 * shared record stream that turns each MeasurementValueList into a LiveDataPublishRecord stamped
 * with the ids from ExperimentLiveDataInfo, lets every publisher subscribe to it, and then
 * connects it. HandleValueListArrivedMessage and HandleFooter push events into the subject, and
 * Stop completes it.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;

using Microsoft.Extensions.Logging;

using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentLiveData
{
    public class ExperimentLiveDataProcessor : IDisposable
    {
        private readonly ILogger<ExperimentLiveDataProcessor> _logger;
        private readonly ExperimentLiveDataInfo _liveDataInfo;
        private readonly IList<ILiveDataPublisher> _liveDataPublishers;
        /// <summary>
        /// Null until StartAsync, so Stop and both handlers throw a NullReferenceException if
        /// called before it.
        /// </summary>
        private Subject<IStreamEvent>? _eventSubject;

        public ExperimentLiveDataProcessor(
            ILogger<ExperimentLiveDataProcessor> logger,
            ExperimentLiveDataInfo liveDataInfo,
            IList<ILiveDataPublisher> liveDataPublishers)
        {
            _logger = logger;
            _liveDataInfo = liveDataInfo;
            _liveDataPublishers = liveDataPublishers;
        }

        public void Dispose()
        {
            _eventSubject?.Dispose();
        }

        public ExperimentLiveDataInfo LiveDataInfo => _liveDataInfo;
        public IList<ILiveDataPublisher> Publishers => _liveDataPublishers;

        public Task StartAsync()
        {
            _eventSubject = new Subject<IStreamEvent>();

            IConnectableObservable<LiveDataPublishRecord> recordObservable =
                _eventSubject
                .TakeWhile(item => item.GetType() != typeof(MeasurementFooter))
                .OfType<MeasurementValueList>()
                .Select(item =>
                    new LiveDataPublishRecord
                    {
                        Values = item.Values,
                        ExperimentCellId = _liveDataInfo.ExperimentCellId,
                        ComposerId = _liveDataInfo.ComposerId,
                        FieldListId = _liveDataInfo.FieldListId,
                        ExperimentId = _liveDataInfo.ExperimentId,
                        ShouldBeSaved = item.ShouldBeSaved
                    })
                .Publish();

            foreach (ILiveDataPublisher publisher in _liveDataPublishers)
            {
                publisher.StartAsync(_liveDataInfo.ExperimentId, _liveDataInfo.ExperimentCellId, _liveDataInfo.ComposerId, recordObservable);
            }
            // Connect runs after the loop, so subscriptions made synchronously inside each
            // publisher's StartAsync are in place before the first event is shared.
            recordObservable.Connect();

            return Task.CompletedTask;
        }

        public void Stop()
        {
            _eventSubject!.OnCompleted();
        }

        public void HandleValueListArrivedMessage(MeasurementValueList valueList)
        {
            _logger.LogTrace("Adding new ValueListMessage");
            _eventSubject!.OnNext(valueList);
        }

        public void HandleFooter(MeasurementFooter footer)
        {
            _eventSubject!.OnNext(footer);
        }
    }
}
