/*
 * Validates a composer's name in the create composer saga: it must be non-empty, 2 to 255
 * characters long, pass IsFileNameConform, and be unused by the experiment composers of its cell
 * group.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

/// <summary>
/// The name rules of a composer, where only the experiment composers of the same cell group count
/// as duplicates.
/// </summary>
public class ExperimentComposerName<T> : ValidatorBase<T>
    where T : IComposerName, ICellGroupId
{
    public ExperimentComposerName(IReadModelReader<CreateComposerInExperimentSagaScriptComposer> reader)
    {
        // With Stop, the first failing rule ends validation, so an empty name reports only the
        // first error code.
        ClassLevelCascadeMode = CascadeMode.Stop;

        RuleFor(item => item.Name).NotEmpty().WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);
        RuleFor(item => item.Name).Length(2, 255).WithErrorCode($"{Name}_2").WithSeverity(Severity.Error);
        RuleFor(item => item.Name).IsFileNameConform().BuildWithError();

        // Names compare exactly, so the same name in another cell group, or on a composer that is
        // not an experiment composer, passes.
        RuleFor(item => item)
            .Must(item => !reader.Get().Any(model => model.Name == item.Name && model.CellGroupId == item.CellGroupId && model.IsExperimentComposer))
            .WithName(nameof(IComposerName.Name))
            .WithMessage("Script with that name already exists")
            .BuildWithError();
    }
}
