/*
 * StartAsync takes the experiment, cell and composer ids along with an observable of records to
 * publish. Matching read-only id properties sit beside it.
 */
using System.Reactive;

namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData
{
    public interface ILiveDataPublisher
    {
        Task StartAsync(Guid experimentId, Guid experimentCellId, Guid composerId, IObservable<LiveDataPublishRecord> recordObservable);

        Guid ExperimentId { get; }
        Guid ExperimentCellId { get; }
        Guid ComposerId { get; }
    }
}
