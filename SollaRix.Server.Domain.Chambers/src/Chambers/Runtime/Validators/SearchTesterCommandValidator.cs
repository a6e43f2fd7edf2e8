/*
 * Validator for SearchTesterCommand in the dynamic validation context; its empty constructor
 * registers no rules of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class SearchTesterCommandValidator :
    ContextAbstractValidator<SearchTesterCommand, DynamicValidationContext>
{
    public SearchTesterCommandValidator()
    {
    }
}
