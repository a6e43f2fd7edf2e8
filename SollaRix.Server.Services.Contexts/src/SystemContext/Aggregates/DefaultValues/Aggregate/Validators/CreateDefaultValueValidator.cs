/*
 * Validates CreateDefaultValue commands by including the shared DefaultValueValidator rules for
 * the Name field.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Aggregate.Validators;
public class CreateDefaultValueValidator : CommandValidator<CreateDefaultValue>
{
    public CreateDefaultValueValidator()
    {
        Include(new DefaultValueValidator<CreateDefaultValue>());
    }
}
