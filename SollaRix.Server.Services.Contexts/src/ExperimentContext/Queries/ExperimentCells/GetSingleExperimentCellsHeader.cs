/*
 * Fetches one experiment cells header by ResponseId and returns it with its Cells sorted by
 * CellGroupName, then CellTag. When no header matches, a null result is returned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentCells;

public sealed class GetSingleExperimentCellsHeader : IHandleSingleQuery<GetSingleQuery, ExperimentCellsHeader>
{
	private readonly IReadModelReader<ExperimentCellsHeader> _reader;

	public GetSingleExperimentCellsHeader(IReadModelReader<ExperimentCellsHeader> reader) => _reader = reader;

	#region IHandleSingleQuery Implementation

	public Task<ExperimentCellsHeader> HandleAsync(
		GetSingleQuery  query,
		CancellationToken token)
	{
		var result = _reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId);

		if (result is null)
		{
			return Task.FromResult<ExperimentCellsHeader>(null);
		}

		// Both keys sort ascending. For example, group A cells tagged 2 and 1 come out as A/1,
		// A/2, ahead of every group B cell.
		result.Cells = result.Cells.OrderBy(item => item.CellGroupName).ThenBy(item => item.CellTag).ToList();

		return Task.FromResult(result);
	}

	#endregion
}
