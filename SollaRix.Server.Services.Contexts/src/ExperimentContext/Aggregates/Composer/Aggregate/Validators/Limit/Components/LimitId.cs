/*
 * Requires a LimitId that is neither null nor the empty Guid; the limit and limit-condition
 * validators both include it.
 */
using System;
using System.Linq.Expressions;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public class LimitId<T>: ValidatorBase<T> where T : ILimitId
{
    public LimitId()
    {
        RuleFor(item => item.LimitId).NotNull().BuildWithError();
        // Null passes this check and fails only the NotNull rule; Guid.Empty fails only here.
        RuleFor(item => item.LimitId).NotEqual(System.Guid.Empty).BuildWithError();
     }
}
