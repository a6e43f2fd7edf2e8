/*
 * Validates StartImport by including the ImportVersion rule. The ordering against earlier runs is
 * left to ImportAggregate.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators;
public class StartImportValidator : CommandValidator<StartImport>
{
    public StartImportValidator()
    {
        Include(new ImportVersion<StartImport>());
    }
}
