/*
 * Validator for UnassignDeletedTemperatureControllerFromChannelsCommand in the dynamic validation
 * context; its empty constructor adds no rules beyond what its ContextAbstractValidator base
 * supplies.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class UnassignDeletedTemperatureControllerFromChannelsCommandValidator :
    ContextAbstractValidator<UnassignDeletedTemperatureControllerFromChannelsCommand, DynamicValidationContext>
{
    public UnassignDeletedTemperatureControllerFromChannelsCommandValidator()
    {
    }
}
