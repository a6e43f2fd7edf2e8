/*
 * A link record kept by CellBuildSaga: ResponseId is a cell build id and TestCellId is the test
 * cell it was built for, so builds can be found by cell when that cell is deleted.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CellBuilds;

public class CellBuildSagaCellBuild : ResponseBase
{
    public CellBuildSagaCellBuild(Guid responseId, long versionNumber, Guid testCellId) : base(responseId, versionNumber)
    {
        TestCellId = testCellId;
    }

    public Guid TestCellId { get; set; }
}
