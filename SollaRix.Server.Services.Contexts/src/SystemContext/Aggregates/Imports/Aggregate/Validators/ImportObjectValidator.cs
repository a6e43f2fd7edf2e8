/*
 * Validates ImportObject with two included rules: the version must parse as a System.Version and
 * the name must be non-empty.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators;
public class ImportObjectValidator : CommandValidator<ImportObject>
{
    public ImportObjectValidator()
    {
        Include(new ImportVersion<ImportObject>());
        // The name is checked only here; ImportAggregate copies it to ObjectImported without
        // further checks.
        Include(new Name<ImportObject>());
    }
}
