/*
 * Contract for validating an entity together with a separate validation context object.
 */
using FluentValidation.Results;

namespace SollaRix.Server.Commands.Validations;

public interface IElValidator<in T, in TContext> where TContext : IValidationContext
{
    Task<ValidationResult> ValidateAsync(T entity, TContext context);
}
