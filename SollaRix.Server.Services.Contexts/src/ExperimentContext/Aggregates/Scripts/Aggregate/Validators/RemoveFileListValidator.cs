/*
 * Validates RemoveFieldList only by including the FileListId component, so its FileListId must be
 * present and differ from Guid.Empty.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators;

public class RemoveFileListValidator : CommandValidator<RemoveFieldList>
{
    public RemoveFileListValidator() => Include(new FileListId<RemoveFieldList>());
}
