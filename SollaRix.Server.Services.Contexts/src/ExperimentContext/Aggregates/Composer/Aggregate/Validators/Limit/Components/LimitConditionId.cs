/*
 * Requires a LimitConditionId that is neither null nor the empty Guid, for reuse in validators of
 * commands carrying that id.
 */
using System;
using System.Linq.Expressions;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public class LimitConditionId<T> : ValidatorBase<T> where T : ILimitConditionId
{
    public LimitConditionId()
    {
        RuleFor(item => item.LimitConditionId).NotNull().BuildWithError();
        // A null id fails only the rule above, Guid.Empty only this one.
        RuleFor(item => item.LimitConditionId).NotEqual(System.Guid.Empty).BuildWithError();
    }
}
