/*
 * Fetches one experiment cell grid by ResponseId and, before returning it, reorders its CellGrids
 * by CellGroupName and then by Tag.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentCellGrids;

public class GetSingleExperimentCellGrid :
	IHandleSingleQuery<GetSingleQuery, ExperimentCellGrid>
{
	private readonly IReadModelReader<ExperimentCellGrid> _reader;

	public GetSingleExperimentCellGrid(IReadModelReader<ExperimentCellGrid> reader) => _reader = reader;

	#region Implementation of IHandleSingleQuery<GetSingleQuery,ExperimentCellGrid>

	public Task<ExperimentCellGrid> HandleAsync(
		GetSingleQuery  query,
		CancellationToken                token)
	{
		var result = _reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId);

		// When no grid matches, sorting is skipped and null is returned instead of an exception;
		// otherwise the sorted list is assigned back to the result's CellGrids.
		if (result is not null)
		{
			result.CellGrids = result.CellGrids.OrderBy(item => item.CellGroupName).ThenBy(item => item.Tag)
									 .ToList();
		}

		return Task.FromResult(result);
	}

	#endregion
}
