/*
 * Validates a composer name. It must be non-empty, 2 to 255 characters long, and file-name
 * conform. It also must not already be used by a stored composer that is not an experiment
 * composer.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;
using JetBrains.Annotations;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

public class ComposerName<T> : ValidatorBase<T>
    where T: IComposerName {

    [UsedImplicitly]
    public ComposerName(IReadModelReader<UploadCustomScriptSagaScriptComposer> reader) {
        RuleFor(item => item.Name)
            .NotEmpty().WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);

        
        RuleFor(item => item.Name)
            .Length(2, 255).WithErrorCode($"{Name}_2").WithSeverity(Severity.Error);
        
        RuleFor(item => item.Name)
            .IsFileNameConform().BuildWithError();
        
        // The rule checks the whole item so it can read Name. The name comparison is exact and
        // case-sensitive, and if two matching composers are stored, SingleOrDefault throws instead
        // of failing the rule.
        RuleFor(item => item)
            .Must(item => reader
                .Get()
                .SingleOrDefault(model => 
                    model.Name == item.Name
                    && model.IsExperimentComposer == false
                ) == null)
            .WithName(nameof(IComposerName.Name))
            .WithMessage("Script with that name already exists")
            .BuildWithError();
    }
}
