/*
 * Reusable rules for any command with an ExperimentId: the id must be non-null and not Guid.Empty,
 * and both rules are tagged through BuildWithError with Experiment_4.
 */
using FluentValidation;
using System;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

public class ExperimentId<T> : ValidatorBase<T> where T : IExperimentId
{
    public ExperimentId()
    {
        RuleFor(item => item.ExperimentId).NotNull().BuildWithError("Experiment_4");
        RuleFor(item => item.ExperimentId).NotEqual(Guid.Empty).BuildWithError("Experiment_4");
    }
}
