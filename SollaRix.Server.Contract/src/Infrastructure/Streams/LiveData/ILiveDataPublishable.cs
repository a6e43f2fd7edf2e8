namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData;

/// <summary>
/// Data that an experiment's live data publishers (IPublisher&lt;T&gt;) can stream to the web clients,
/// e.g. script progress or the connection matrix.
/// </summary>
public interface ILiveDataPublishable
{
}
