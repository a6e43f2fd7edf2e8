/*
 * Response holding a Name that can be set only at initialization; the constructor only forwards
 * the response id and version number.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.DuplicateExperimentNames;

public class DuplicateExperimentName : ResponseBase
{
    public DuplicateExperimentName(Guid responseId, long versionNumber) : base(responseId,
        versionNumber)
    {
    }

    public string Name { get; init; }
}
