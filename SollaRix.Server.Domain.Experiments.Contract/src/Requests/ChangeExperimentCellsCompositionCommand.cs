/*
 * Request data for changing cell composition: the target experiment and cell group identifiers, a
 * composition value, and an array of test cell entries.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class ChangeExperimentCellsCompositionCommand : BaseCommand
{
    public Guid? ExperimentId { get; init; }
    public Guid? ExperimentCellGroupId { get; init; }
    public TestCellCompositionDto Composition { get; set; }

    /// <summary>
    /// Defaults to a shared empty array, so an omitted list reads as zero entries rather than null.
    /// </summary>
    public ChangeExperimentCellsCommandTestCellDto[] TestCells { get; set; } =
        Array.Empty<ChangeExperimentCellsCommandTestCellDto>();
}
