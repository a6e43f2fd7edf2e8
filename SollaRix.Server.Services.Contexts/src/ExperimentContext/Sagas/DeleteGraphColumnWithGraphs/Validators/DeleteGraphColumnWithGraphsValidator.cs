/*
 * Validates a DeleteGraphColumnWithGraph command through four rules on its AggregateId, each
 * finished with BuildWithError. The id must be a non-empty Guid. A GraphColumnAggregate with that
 * id must exist in the aggregate repository, and the saga's read model must hold a row for it.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate;
using FluentValidation;
using System;
using System.Linq;
using static SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs.DeleteGraphColumnsWithGraphsSaga;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs.Validators;

/// <summary>
/// Validates DeleteGraphColumnWithGraph command.
/// </summary>
/// <seealso cref="CommandValidator{DeleteGraphColumnWithGraph}" />
public class DeleteGraphColumnWithGraphsValidator : CommandValidator<DeleteGraphColumnWithGraph>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteGraphColumnWithGraphsValidator" /> class.
    /// </summary>
    /// <param name="repository">The repository.</param>
    /// <param name="columnReader">The graph column read model reader.</param>
    public DeleteGraphColumnWithGraphsValidator(IAggregateRepository repository , IReadModelReader<DeleteGraphColumnsWithGraphsSagaGraphColumn> columnReader)
    {
        // For a Guid, NotEmpty fails on Guid.Empty, the same value that the NotEqual rule below
        // rejects.
        RuleFor(item => item.AggregateId)
            .NotEmpty()
            .BuildWithError();

        RuleFor(item => item.AggregateId)
            .NotEqual(default(Guid))
            .BuildWithError();

        // The existence check runs asynchronously against the aggregate repository, and the
        // message names the aggregate type and the missing id.
        RuleFor(item => item.AggregateId)
            .MustAsync((item, _) => repository.ExistsAsync<GraphColumnAggregate>(item))
            .WithMessage(command => $"{nameof(GraphColumnAggregate)} {command.AggregateId} does not exist")
            .BuildWithError();

        // This queries the same read model that the saga reads with Single; SingleOrDefault
        // returns null when no row matches, failing the rule, and throws if two rows share the id.
        RuleFor(item => item.AggregateId)
            .Must((item, _) => columnReader.Get().SingleOrDefault(column => column.ResponseId == item.AggregateId) is not null)
            .WithMessage(command => $"Id {command.AggregateId} does not exist in Readmodel {nameof(DeleteGraphColumnsWithGraphsSagaGraphColumn)}")
            .BuildWithError();
    }
}
