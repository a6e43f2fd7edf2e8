/*
 * Validates FinishImport by including only the ImportVersion rule, so an unparsable version is
 * rejected here. Whether a run is open and the version matches is checked separately by
 * ImportAggregate.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators;
public class FinishImportValidator : CommandValidator<FinishImport>
{
    public FinishImportValidator()
    {
        Include(new ImportVersion<FinishImport>());
    }
}
