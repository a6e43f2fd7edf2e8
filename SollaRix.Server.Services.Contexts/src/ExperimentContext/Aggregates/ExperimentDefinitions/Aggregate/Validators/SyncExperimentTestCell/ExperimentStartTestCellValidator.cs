/*
 * Checks ExperimentStartTestCell commands by merging five shared rule sets: the device id, channel
 * id, channel name and test cell id checks of the insert validator, plus DeviceName.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentStartTestCellValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentStartTestCell>
{
    public ExperimentStartTestCellValidator()
    {
        Include(new DeviceId<ExperimentStartTestCell>());
        Include(new ChannelId<ExperimentStartTestCell>());
        Include(new TestCellId<ExperimentStartTestCell>());
        // DeviceName is included only here among these validators, so device names are checked
        // when a test cell starts but not when it is inserted.
        Include(new DeviceName<ExperimentStartTestCell>());
        Include(new ChannelName<ExperimentStartTestCell>());
        
    }
}
