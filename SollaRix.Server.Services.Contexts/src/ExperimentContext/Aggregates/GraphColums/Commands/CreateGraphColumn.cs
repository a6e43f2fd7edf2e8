/*
 * Command that creates a graph column from a name and a flag marking it as the default column.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands
{
    /// <summary>
    /// The only command here that passes true as the second attribute argument.
    /// </summary>
    [BelongsToAggregate(typeof(GraphColumnAggregate), true)]
    public class CreateGraphColumn : CommandBase, IName
    {
        public bool IsDefaultGraphColumn { get; set; }
        public string Name { get; set; }
    }
}
