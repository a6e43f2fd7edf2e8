/*
 * Runs the validator of each export command, resolved from the Autofac container, against the
 * command with a DynamicValidationContext. Each command type has two ValidateAsync overloads: one
 * takes a prepared context, the other wraps a list of entities in a new context and delegates to
 * the first. GetRequiredValidatorTypes lists the validator classes these overloads resolve.
 */
using Autofac;
using SollaRix.Server.Domain.Systems.Contract.Exports;
using SollaRix.Server.Commands.Validations;
using FluentValidation.Results;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;


namespace SollaRix.Server.Validators;


public class ExportsCommandValidatorCollection
{
    /// <summary>
    /// Validators are resolved from this context on every call, so their lifetime follows their
    /// registration.
    /// </summary>
    private readonly IComponentContext _container;

    public ExportsCommandValidatorCollection(IComponentContext container)
    {
        _container = container;
    }

    /// <summary>
    /// Static, so the list can be read without an instance; it names the three validator types
    /// resolved by the overloads below.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return [
            typeof(ArchiveExperimentValidator),
            typeof(DeleteExperimentExportValidator),
            typeof(ZipExperimentForDownloadValidator)
        ];
    }


    public async Task<ValidationResult> ValidateAsync(ArchiveExperiment command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        // Autofac's Resolve throws ComponentNotRegisteredException when the validator type is not
        // registered.
        var validator = _container.Resolve<ArchiveExperimentValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.ArchiveExperimentValidator");
        // The command and the context, including any Entities it carries, go to the validator; its
        // result is returned as is.
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(DeleteExperimentExport command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<DeleteExperimentExportValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.DeleteExperimentExportValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(ZipExperimentForDownload command,
        DynamicValidationContext context,
        CancellationToken cancellationToken = default)
    {
        var validator = _container.Resolve<ZipExperimentForDownloadValidator>();
        if (validator == null) throw new Exception("Missing validator global::SollaRix.Server.Validators.ZipExperimentForDownloadValidator");
        var validationResult = await validator.ValidateAsync(command, context).ConfigureAwait(false);
        return validationResult;
    }

    /// <summary>
    /// Wraps the entities as the context's Entities and delegates to the context overload, which
    /// resolves the validator.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ArchiveExperiment command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // The context variable is typed DynamicValidationContext, so this binds to the context
        // overload and not back to this one.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(DeleteExperimentExport command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Same delegation for DeleteExperimentExport: the new context carries only the given
        // entities.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }

    public async Task<ValidationResult> ValidateAsync(ZipExperimentForDownload command,
        IList<object> entities,
        CancellationToken cancellationToken = default)
    {
        var context = new DynamicValidationContext
        {
            Entities = entities
        };
        // Same delegation for ZipExperimentForDownload.
        var validationResult = await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        return validationResult;
    }
}
