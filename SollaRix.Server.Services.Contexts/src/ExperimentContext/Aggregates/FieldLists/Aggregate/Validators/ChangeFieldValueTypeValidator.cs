/*
 * Validates ChangeFieldValueType through the shared FieldValueType rule set, which only demands
 * that FieldType is not null, and no range or value check is made.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
    public class ChangeFieldValueTypeValidator : CommandValidator<ChangeFieldValueType>
    {
        public ChangeFieldValueTypeValidator()
        {
            Include( new FieldValueType<ChangeFieldValueType>() );
        }
    }
}
