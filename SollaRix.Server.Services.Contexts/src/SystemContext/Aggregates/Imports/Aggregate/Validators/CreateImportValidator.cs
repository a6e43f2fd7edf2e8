/*
 * Command validator for CreateImport that adds no rules of its own. ImportAggregate's creating
 * constructor also checks nothing.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators;
public class CreateImportValidator : CommandValidator<CreateImport>
{
    public CreateImportValidator()
    {
    }
}
