/*
 * Validates ChangeElectrodeWeight by combining a weight component from the cells assembly set with
 * three identifier components, for the experiment cell, cell group and test cell. It is the only
 * validator here that checks a test cell id, and it registers the weight rule first, ahead of the
 * cell group id.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsAssembly;

public class ChangeElectrodeWeightValidator : CommandValidator<ChangeElectrodeWeight>
{
    public ChangeElectrodeWeightValidator()
    {
        Include(new CellElectrodeWeight<ChangeElectrodeWeight>());
        Include(new ExperimentCellId<ChangeElectrodeWeight>());
        Include(new CellGroupId<ChangeElectrodeWeight>());
        Include(new TestCellId<ChangeElectrodeWeight>());
    }
}
