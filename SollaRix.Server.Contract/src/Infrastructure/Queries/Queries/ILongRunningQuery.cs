namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

/// <summary>
/// A query whose answer takes long: SingleQueryHandlerCacheDecorator runs it in the background,
/// answers StillProcessingException until it is done, then serves the cached response.
/// </summary>
public interface ILongRunningQuery : IQuery
{
}
