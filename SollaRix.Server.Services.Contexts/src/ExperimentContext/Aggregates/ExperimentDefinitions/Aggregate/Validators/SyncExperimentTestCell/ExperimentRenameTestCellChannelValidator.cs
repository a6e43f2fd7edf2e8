/*
 * Checks ExperimentRenameTestCellChannel commands by including the ChannelName and TestCellId rule
 * sets. Unlike the insert and start validators, ChannelId is not included here.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentRenameTestCellChannelValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentRenameTestCellChannel>
{
    public ExperimentRenameTestCellChannelValidator()
    {
        // ChannelName is the same component the insert and start validators include, so a channel
        // name faces the same rules at rename time as on insert or start.
        Include(new ChannelName<ExperimentRenameTestCellChannel>());
        Include(new TestCellId<ExperimentRenameTestCellChannel>());
        
    }
}
