/*
 * Validates ChangeFieldListType through the shared FieldListType rule set, which only demands that
 * FieldListType is not null, and no range or value check is made.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators
{
    public class ChangeFieldListTypeValidator : CommandValidator<ChangeFieldListType>
    {
        public ChangeFieldListTypeValidator()
        {
            Include( new FieldListType<ChangeFieldListType>() );
        }
    }
}
