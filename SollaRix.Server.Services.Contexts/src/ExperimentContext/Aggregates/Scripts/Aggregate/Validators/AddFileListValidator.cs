/*
 * Validates AddFieldList commands by including the rules of the shared FileListId component, so
 * this validator has no rules of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators
{
    public class AddFileListValidator : CommandValidator<AddFieldList>
    {
        public AddFileListValidator()
        {
            Include(new FileListId<AddFieldList>());
        }
    }
}
