/*
 * Validator for the remove-graph command with a single rule: GraphId must not be Guid.Empty, built
 * through BuildWithError.
 */
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.RemoveGraphFromGraphColumnSaga.Validators;

public class RemoveGraphFromGraphColumnValidator : CommandValidator<RemoveGraphFromGraphColumn>
{
    public RemoveGraphFromGraphColumnValidator()
    {
        RuleFor(item => item.GraphId).NotEqual(Guid.Empty).BuildWithError();
    }
}
