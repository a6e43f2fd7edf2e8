/*
 * Command with no payload of its own that asks CellBuildAggregate to disassemble a build.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild
{
    [BelongsToAggregate(typeof(CellBuildAggregate))]
    public class DisassembleCellBuild : CommandBase
    {
        
    }
}
