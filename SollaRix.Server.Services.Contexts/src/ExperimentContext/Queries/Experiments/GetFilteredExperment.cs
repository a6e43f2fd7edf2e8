using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Experiments;

/// <summary>
/// Pages experiments newest first, narrowed by a single free-text filter that is read either as a
/// state name or as a substring.
/// </summary>
public class
    GetFilteredExperiment : IHandlePagedQuery<GetFilteredQuery, Experiment>
{
    private readonly IReadModelReader<Experiment> _reader;

    public GetFilteredExperiment(IReadModelReader<Experiment> reader)
    {
        _reader = reader;
    }

    public Task<PagedQueryResponse<Experiment>> HandleAsync(
        GetFilteredQuery query, CancellationToken token)
    {
        var order = new QuerySorting<Experiment, DateTimeOffset>
        {
            Expression = experiment => experiment.Created,
            OrderEnum = OrderEnum.Descending
        };
        return _reader.GetResponseAsync(query, order, FilterExperiments(query), token);
    }


    /// <summary>
    /// An empty or null filter matches everything. A filter that names an ExperimentState,
    /// ignoring case, matches only that state. Any other text, numbers included, matches Name,
    /// Description or RefId case-insensitively.
    /// </summary>
    private static Expression<Func<Experiment, bool>> FilterExperiments(GetFilteredQuery query)
    {
        if (string.IsNullOrEmpty(query.Filter))
        {
            return experiment => true;
        }

        // Numeric text would also parse as an enum value; it is matched as text.
        if (!int.TryParse(query.Filter, out _) && Enum.TryParse(query.Filter, true, out ExperimentState state))
        {
            return experiment => experiment.State == state;
        }

        return experiment => experiment.Name.ToLower().Contains(query.Filter.ToLower())
                             || experiment.Description.ToLower().Contains(query.Filter.ToLower())
                             || experiment.RefId.ToLower().Contains(query.Filter.ToLower());
    }
}
