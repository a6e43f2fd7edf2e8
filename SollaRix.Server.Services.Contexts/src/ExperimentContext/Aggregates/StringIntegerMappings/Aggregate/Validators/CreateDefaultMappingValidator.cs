/*
 * Combines three reusable rule sets, so a CreateDefaultMapping command is checked for its field
 * name, string value and integer value, with each rule reporting its own error code.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StringIntegerMappings.Aggregate.Validators;

public class CreateDefaultMappingValidator : CommandValidator<CreateDefaultMapping>
{
    public CreateDefaultMappingValidator()
    {
        Include(new FieldName<CreateDefaultMapping>());
        Include(new StringValue<CreateDefaultMapping>());
        Include(new IntegerValue<CreateDefaultMapping>());
    }
}
