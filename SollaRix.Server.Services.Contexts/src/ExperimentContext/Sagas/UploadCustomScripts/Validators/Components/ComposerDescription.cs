/*
 * Checks a composer description: more than 10,000 characters is an error, while a null description
 * only raises a warning. A null value passes the length rule, so null yields just that warning.
 */
using System.Linq.Expressions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

public class ComposerDescription<T> : ValidatorBase<T>
    where T: IComposerDescription
{
    public ComposerDescription() {
        RuleFor(item => item.Description)
            .MaximumLength(10_000).WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);
        
        RuleFor(item => item.Description)
            .NotNull().WithErrorCode($"{Name}_2").WithSeverity(Severity.Warning);
    }


}
