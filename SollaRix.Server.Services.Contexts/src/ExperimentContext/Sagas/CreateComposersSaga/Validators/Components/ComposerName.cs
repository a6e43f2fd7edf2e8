/*
 * Checks a composer name's presence, length and file-name form, then checks it is unique among
 * models that are not experiment composers.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

public class ComposerName<T> : ValidatorBase<T>
    where T : IComposerName
{
    public ComposerName(IReadModelReader<CreateComposerSagaScriptComposer> reader)
    {
        // The first failing rule stops the rest, so the read-model query runs only for names that
        // already pass the format checks.
        ClassLevelCascadeMode = CascadeMode.Stop;

        RuleFor(item => item.Name)
            .NotEmpty()
            .WithErrorCode($"{Name}_{1}")
            .WithSeverity(Severity.Error);

        RuleFor(item => item.Name)
            .Length(2, 255)
            .WithErrorCode($"{Name}_{2}")
            .WithSeverity(Severity.Error);

        RuleFor(item => item.Name)
            .IsFileNameConform()
            .BuildWithError();

        RuleFor(item => item)
            .Must(item =>
            {
                // The comparison uses ==, so it is case-sensitive: "Ab" does not clash with "ab".
                // SingleOrDefault throws if two or more matching models exist.
                var composer = reader.Get()
                    .SingleOrDefault(model => model.Name == item.Name && model.IsExperimentComposer == false);
                return composer == null;
            })
            .WithName(nameof(IComposerName.Name))
            .WithMessage("Script with that name already exists")
            .BuildWithError();
    }
}
