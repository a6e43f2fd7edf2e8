/*
 * Looks up one experiment by its response id in the read model and returns null when none matches;
 * SingleOrDefault throws if more than one record carries the same id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Experiments;

public class GetSingleExperiment : IHandleSingleQuery<GetSingleQuery, Experiment>
{
    private readonly IReadModelReader<Experiment> _reader;

    public GetSingleExperiment(IReadModelReader<Experiment> reader)
    {
        _reader = reader;
    }

    public Task<Experiment> HandleAsync(GetSingleQuery query, CancellationToken token)
        => Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
}
