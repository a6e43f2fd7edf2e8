/*
 * Validates RemoveGraphColumn only through the GraphColumnId component, rejecting a null or
 * default(Guid) GraphColumnId with errors from BuildWithError.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators;

public class RemoveGraphColumnValidator : CommandValidator<RemoveGraphColumn>
{
    public RemoveGraphColumnValidator() => Include(new GraphColumnId<RemoveGraphColumn>());
}
