/*
 * Part of the experiment cell grid saga that copies the version number of a changed graph column
 * or graph aggregate into the stored experiment cell grid read models. Each branch reads every
 * grid from _reader, changes matching entries in memory, then writes the changed objects back
 * through _writer one at a time.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using System;
using System.Linq;
using System.Threading.Tasks;
using ExperimentCellGrid = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids.ExperimentCellGrid;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids
{
	public partial class ExperimentCellGridSaga : SagaBase
	{
		/// <summary>
		/// The not-processed callback: any event of a graph column or a graph moves the version of
		/// its copies on. The identification type name picks the branch, and any other type name changes nothing.
		/// </summary>
		private async Task GraphAndColumnVersionNumberUpdaterAsync(IAggregateEvent @event)
		{
			if (@event.Identification.TypeName == "GraphColumnAggregate")
			{
				// Materialised so that the column updates below change the same instances that the
				// later loop upserts.
				var target = _reader.Get().ToList();
				var cellGrids = target.SelectMany(x => x.CellGrids);
				var filtered = cellGrids.Where(cg => cg.GridGraphColumns.Any(c => c.GridGraphColumnId == @event.AggregateId));
				foreach (var cellGrid in filtered)
				{
					UpdateGraphColumnVersionInCellGrid(cellGrid, @event.AggregateId, @event.VersionNumber);
				}

				// Every experiment cell grid that was read is upserted, including those with no
				// matching column.
				foreach (var element in target)
				{
					await _writer.UpsertAsync(element).ConfigureAwait(false);
				}
			}
			else if (@event.Identification.TypeName == "GraphAggregate")
			{
				var target = _reader.Get();
				// Only grids holding the graph are kept; the list fixes that set before the
				// version numbers change.
				var filtered = target.Where(ecg => ecg.CellGrids.Any(cg => cg.GridGraphColumns.Any(c => c.GridGraphs.Any(g => g.GridGraphId == @event.AggregateId)))).ToList();
				// The event's version is assigned outright, even if it is lower than the stored
				// one.
				filtered.SelectMany(x => x.CellGrids)
					.SelectMany(x => x.GridGraphColumns)
					.SelectMany(x => x.GridGraphs)
					.Where(g => g.GridGraphId == @event.AggregateId)
					.ToList()
					.ForEach(g => g.VersionNumber = @event.VersionNumber);
				foreach (var element in filtered)
				{
					await _writer.UpsertAsync(element).ConfigureAwait(false);
				}
			}
		}
	}
}
