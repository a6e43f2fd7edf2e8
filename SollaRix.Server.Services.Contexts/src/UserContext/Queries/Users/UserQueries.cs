/*
 * Two query handlers over the User read model: one returns a single user by id, the other a page
 * of users built by the reader with LoginName as the selector and, when a filter is given, a name
 * match.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

public class GetSingleUser : IHandleSingleQuery<GetSingleQuery, User>
{
    private readonly IReadModelReader<User> _reader;

    public GetSingleUser(IReadModelReader<User> reader)
    {
        _reader = reader;
    }
    public Task<User?> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // FirstOrDefault gives null when no row has the id, and the nullable result passes that
        // on.
        var user = _reader.Get().Where(item=>item.ResponseId == query.ResponseId).FirstOrDefault();
        return Task.FromResult(user);
    }
}
public class GetAllUsers : IHandlePagedQuery<GetFilteredQuery, User>
{
    private readonly IReadModelReader<User> _reader;

    public GetAllUsers(IReadModelReader<User> reader)
    {
        _reader = reader;
    }
    public async Task<PagedQueryResponse<User>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // A null or empty filter skips the predicate; otherwise a user matches when the first or
        // the last name contains the filter, e.g. filter "nn" matches FirstName "Anna" or LastName
        // "Glenn".
        return !string.IsNullOrEmpty(query.Filter)
            ? await _reader.GetResponseAsync(query,
                    item => item.LoginName,
                    item => item.FirstName.Contains(query.Filter) || item.LastName.Contains(query.Filter),
                    token)
                .ConfigureAwait(false)
            : await _reader.GetResponseAsync(query, item => item.LoginName, token).ConfigureAwait(false);
    }
}
