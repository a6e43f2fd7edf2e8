/*
 * Query carrying an existing experiment name and a correlation id, both init-only.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.DuplicateExperimentNames;

public class DuplicateExperimentNameQuery : IQuery
{
    public string OldName { get; init; }
    public Guid CorrelationId { get; init; }
}
