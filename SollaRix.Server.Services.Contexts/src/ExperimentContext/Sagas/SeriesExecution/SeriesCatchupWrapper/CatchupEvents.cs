using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution.SeriesCatchupWrapper;

/// <summary>
/// One notification of ObservableWrapperStreamCatchupSubscriptionHandler: a batch of data, a saved
/// position, transfer progress, the switch to live, or a footer check.
/// </summary>
public interface ICatchupEvent
{
}

public record DataCatchupEvent(IList<PositionWithStreamData> Data) : ICatchupEvent;

public record PositionCatchupEvent(PositionSavePoint SavePoint) : ICatchupEvent;

public record TransferringCatchupEvent(double Percent) : ICatchupEvent;

public record LiveCatchupEvent : ICatchupEvent;

public record CheckFooterCatchupEvent(PositionWithStreamData Position) : ICatchupEvent;
