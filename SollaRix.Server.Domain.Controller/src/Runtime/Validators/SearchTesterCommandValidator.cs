/*
 * Validates SearchTesterCommand from the Discovery.Queries namespace with no rules of its own, so
 * the command passes this class unchecked.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class SearchTesterCommandValidator : ContextAbstractValidator<SearchTesterCommand, DynamicValidationContext>
    {
        public SearchTesterCommandValidator()
        {
        }
    }
}
