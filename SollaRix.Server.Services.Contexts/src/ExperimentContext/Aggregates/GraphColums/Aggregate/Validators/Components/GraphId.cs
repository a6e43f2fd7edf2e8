/*
 * Reusable rules for any command with a GraphId: the id must be non-null and not Guid.Empty, and
 * both rules are tagged through BuildWithError with Experiment_3.
 */
using FluentValidation;
using System;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

public class GraphId<T> : ValidatorBase<T> where T : IGraphId
{
    public GraphId()
    {
        RuleFor(item => item.GraphId).NotNull().BuildWithError("Experiment_3");
        RuleFor(item => item.GraphId).NotEqual(Guid.Empty).BuildWithError("Experiment_3");
    }
}
