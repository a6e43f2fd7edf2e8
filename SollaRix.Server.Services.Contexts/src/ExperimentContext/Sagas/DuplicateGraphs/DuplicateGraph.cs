/*
 * Command to copy the graph in AggregateId to DuplicateGraphId, placing the copy in column
 * GraphColumnId.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateGraphs
{
    public class DuplicateGraph : CommandBase
    {
        public Guid DuplicateGraphId { get; set; }
        public Guid GraphColumnId { get; set; }
    }
}
