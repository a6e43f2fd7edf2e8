using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Utils.Common.CQRS;

public interface IListQuery<T> : IQuery<ListResult<T>>, IListQuery
    where T : IServerDto
{
    /// <summary>
    /// Gives the id under which a listed item's connected records are tracked.
    /// </summary>
    Guid GetIdForModel(T model);
}
