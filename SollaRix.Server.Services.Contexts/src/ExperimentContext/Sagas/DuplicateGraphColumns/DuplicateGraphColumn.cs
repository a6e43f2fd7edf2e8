/*
 * Command to copy the graph column in AggregateId into a new column with DuplicateGraphColumnId.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphColumns
{
    public class DuplicateGraphColumn : CommandBase
    {
        public Guid DuplicateGraphColumnId { get; set; }
    }
}
