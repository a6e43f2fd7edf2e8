/*
 * Builds a proposed name for the next experiment from the current local date and the stored
 * counter without changing the counter. Repeated calls therefore return the same name until an
 * ExperimentCreated event is projected.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentNames;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentNames;

public class GetSingleExperimentName : IHandleSingleQuery<GetNoSingleQuery, ExperimentName>
{
    private readonly IReadModelReader<ExperimentCounter> _reader;

    public GetSingleExperimentName(IReadModelReader<ExperimentCounter> reader) => _reader = reader;

    public Task<ExperimentName> HandleAsync(GetNoSingleQuery query, CancellationToken token)
    {
        var counter = _reader.Get().First();

        return Task.FromResult(new ExperimentName(counter.ResponseId, counter.VersionNumber)
        {
            Name = $"{DateTime.Now:yyyy-MM-dd}-E{counter.NameCounter}", RefId = $"Ref {counter.NameCounter}"
        });
    }
}
