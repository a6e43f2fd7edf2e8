/*
 * Checks ExperimentInsertTestCell commands by merging four shared rule sets: channel id, channel
 * name, test cell id and device id. They come from the CellsAsignment, SyncExperimentTestCell and
 * CellsAssembly component namespaces.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ExperimentInsertTestCellValidator : Contract.Infrastructure.Commands.CommandValidator<ExperimentInsertTestCell>
{
    public ExperimentInsertTestCellValidator()
    {
        // Unlike the start-test-cell validator, this one includes no DeviceName rules, so an
        // insert checks only the device id.
        Include(new ChannelId<ExperimentInsertTestCell>());
        Include(new ChannelName<ExperimentInsertTestCell>());
        Include(new TestCellId<ExperimentInsertTestCell>());
        Include(new DeviceId<ExperimentInsertTestCell>());
        
    }
}
