/*
 * Answers a single-item query by finding the test cell whose ResponseId matches the query's,
 * reading synchronously from the injected read-model reader and returning an already completed
 * task.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.TestCells;

public class GetSingleTestCell : IHandleSingleQuery<GetSingleQuery, TestCell>
{
    private readonly IReadModelReader<TestCell> _testCellReader;

    public GetSingleTestCell(IReadModelReader<TestCell> testCellReader)
    {
        _testCellReader = testCellReader;
    }

    public Task<TestCell?> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // Yields null when no cell matches, while SingleOrDefault throws if two or more cells
        // share the ResponseId.
        return Task.FromResult(_testCellReader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
    }
}
