/*
 * Reports whether a type can be published as live data and hands out typed publishers keyed by
 * experiment, experiment cell and composer ids. Each publisher exposes its data as an observable
 * and is disposable.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData;

public interface ILiveDataRegistry
{
   bool IsTypeSupported<T>();
   IPublisher<T> GetPublisher<T>(Guid experimentId, Guid experimentCellId, Guid composerId) where T : ILiveDataPublishable;
}

public interface IPublisher<T> : ILiveDataPublisher, IDisposable where T : ILiveDataPublishable
{
   IObservable<T> DataObservable { get; }
}
