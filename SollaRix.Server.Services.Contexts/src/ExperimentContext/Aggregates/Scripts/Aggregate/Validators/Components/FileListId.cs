/*
 * FluentValidation rules requiring FileListId to be present and not Guid.Empty, with error codes
 * built from the validator's Name plus the suffixes _1 and _2.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public class FileListId<T> : ValidatorBase<T>
where T : IFileListId
{
    public FileListId()
    {
        RuleFor(item => ((IFileListId)item).FileListId).NotNull().WithErrorCode($"{Name}_1");
        RuleFor(item => ((IFileListId)item).FileListId).NotEqual(Guid.Empty).WithErrorCode($"{Name}_2");
    }
}
