/*
 * A response that carries an experiment name and a test cell id, with the response id and version
 * number passed to the base type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.QsAutoCreateExperimentSaga;

public class QsAutoCreateExperiments : ResponseBase
{
    public QsAutoCreateExperiments(Guid responseId, long versionNumber, string experimentName, Guid testCellId) : base(responseId, versionNumber)
    {
        ExperimentName = experimentName;
        TestCellId = testCellId;
    }

    public string ExperimentName { get; set; }
    public Guid TestCellId { get; set; }
}
