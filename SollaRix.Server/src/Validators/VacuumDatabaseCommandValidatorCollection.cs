/*
 * Validates VacuumDatabaseCommand by resolving its validator from the Autofac container and
 * running it with a DynamicValidationContext; the entities overload wraps the list in a new
 * context and calls the context overload.
 */
using Autofac;
using SollaRix.Server.Domain.Systems.Contract.Databases;
using SollaRix.Server.Commands.Validations;
using FluentValidation.Results;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;


namespace SollaRix.Server.Validators;


public class VacuumDatabaseCommandValidatorCollection
{
    private readonly IComponentContext _container;

    public VacuumDatabaseCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// A single entry, matching the only validator resolved by this collection.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [
            typeof(VacuumDatabaseCommandValidator)
        ];
    }


    public async Task<ValidationResult> ValidateAsync(VacuumDatabaseCommand command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Autofac's Resolve throws ComponentNotRegisteredException when the validator is not
        // registered, before the null check is reached.
        var validator = _container.Resolve<VacuumDatabaseCommandValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.VacuumDatabaseCommandValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(VacuumDatabaseCommand command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // The context is typed DynamicValidationContext, so this call binds to the context
        // overload above.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }
}
