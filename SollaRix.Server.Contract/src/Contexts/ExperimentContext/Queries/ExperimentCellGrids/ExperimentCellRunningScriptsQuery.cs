/*
 * Immutable query message, set only through initializers, carrying an experiment identifier and a
 * correlation identifier, both marked required for validation.
 */
using System.ComponentModel.DataAnnotations;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;

public record ExperimentCellRunningScriptsQuery : IQuery
{
    [Required] public Guid ExperimentId { get; init; }
    [Required] public Guid CorrelationId { get; init; }
}
