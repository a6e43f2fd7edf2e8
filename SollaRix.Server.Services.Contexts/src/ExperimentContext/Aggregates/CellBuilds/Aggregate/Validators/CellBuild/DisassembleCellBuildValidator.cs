/*
 * Declares a DisassembleCellBuild validator with no included components, so any checks come only
 * from the CommandValidator base.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Commands.CellBuild;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild;

public class DisassembleCellBuildValidator: CommandValidator<DisassembleCellBuild>
{
}
