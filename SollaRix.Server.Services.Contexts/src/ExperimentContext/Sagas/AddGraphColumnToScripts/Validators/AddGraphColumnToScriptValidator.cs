/*
 * Requires both graph column ids to be non-empty Guids. Each failure is built as an error, which
 * makes the saga's error-severity check reject the command.
 */
using System.Linq.Expressions;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using JetBrains.Annotations;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddGraphColumnToScripts.Validators;

public class AddGraphColumnToScriptValidator : CommandValidator<AddGraphColumnToScript>
{
    public AddGraphColumnToScriptValidator()
    {
        RuleFor(item => item.DestinationGraphColumnId).NotEmpty().BuildWithError();
        RuleFor(item => item.SourceGraphColumnId).NotEmpty().BuildWithError();
    }
}
