/*
 * FluentValidation rules requiring GraphColumnId to be non-null and not default(Guid), which
 * equals Guid.Empty; each rule takes its error from BuildWithError.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class GraphColumnId<T> : ValidatorBase<T>
where T : IGraphColumnId
{
    public GraphColumnId()
    {
        RuleFor(item => ((IGraphColumnId)item).GraphColumnId).NotNull().BuildWithError();
        RuleFor(item => ((IGraphColumnId)item).GraphColumnId).NotEqual(default(Guid)).BuildWithError();
    }
}
