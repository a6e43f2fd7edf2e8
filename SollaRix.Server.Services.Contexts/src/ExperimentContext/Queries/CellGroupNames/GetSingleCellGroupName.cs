/*
 * Answers a single-name query by reading the experiment's counter row and formatting it as "Cell
 * Group N". For example, a counter of 3 yields "Cell Group 3". The result is built synchronously
 * and returned as an already completed task.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGroupNames;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellGroupNames;

public class GetSingleCellGroupName : IHandleSingleQuery<GetSingleQuery, CellGroupName>
{
    private readonly IReadModelReader<CellGroupCounter> _cellGroupCounterReader;

    public GetSingleCellGroupName(IReadModelReader<CellGroupCounter> cellGroupCounterReader)
    {
        _cellGroupCounterReader = cellGroupCounterReader;
    }

    public Task<CellGroupName> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // Single throws when the experiment has no counter row, such as before its creation event
        // has been projected, or when it has more than one.
        var cgc = _cellGroupCounterReader.Get().Single(item => item.ResponseId == query.ResponseId);

        return Task.FromResult(new CellGroupName()
        {
            ResponseId = query.ResponseId,
            Name = $"Cell Group {cgc.NameCounter}"
        });
    }
}
