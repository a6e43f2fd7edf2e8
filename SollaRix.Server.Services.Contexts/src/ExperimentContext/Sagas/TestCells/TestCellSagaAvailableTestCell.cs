/*
 * Response carrying the experiment and the cell group a test cell is available in. The response id
 * and version number go to ResponseBase, and the two ids are kept as settable properties.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;

public class TestCellSagaAvailableTestCell : ResponseBase
{
    public TestCellSagaAvailableTestCell(Guid responseId, long versionNumber, Guid availableInExperimentId, Guid availableInCellGroupId) : base(responseId, versionNumber)
    {
        AvailableInExperimentId = availableInExperimentId;
        AvailableInCellGroupId = availableInCellGroupId;
    }

    public Guid AvailableInExperimentId { get; set; }

    public Guid AvailableInCellGroupId { get; set; }
}
