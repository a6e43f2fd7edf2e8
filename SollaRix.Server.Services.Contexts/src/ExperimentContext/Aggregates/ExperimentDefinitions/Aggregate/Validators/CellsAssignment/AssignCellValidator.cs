/*
 * Validates AssignCell with identifier components for the experiment cell, cell group, channel and
 * device, plus two checks that need read model readers. The constructor receives both readers and
 * passes each to exactly one component, so adding another rule that reads stored data means adding
 * a reader parameter here too.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsAssignment;

public class AssignCellValidator : CommandValidator<AssignCell>
{
    public AssignCellValidator(IReadModelReader<AssignableCell> assignableCellReader, IReadModelReader<TestCell> testCellReader)
    {
        Include(new ExperimentCellId<AssignCell>());
        Include(new CellGroupId<AssignCell>());
        Include(new ChannelId<AssignCell>());
        // This check gets the AssignableCell reader and is included right after the channel id
        // rule and before the device id rule.
        Include(new CheckChannelForPatButton<AssignCell>(assignableCellReader));
        Include(new DeviceId<AssignCell>());
        // This check gets the TestCell reader and is the last component included.
        Include(new CheckChannelFree<AssignCell>(testCellReader));
    }
}
