namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// Describes which part of a list changed, so list queries can tell in
/// <see cref="IListQuery.IsInterestedIn"/> whether their subscribers need a refresh.
/// </summary>
public interface IQueryContext;
