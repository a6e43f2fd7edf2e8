/*
 * Validates an experiment script target: the target must be present, and only when it is must its
 * experiment id, cell group id and both initial names be non-empty.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using FluentValidation;

namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

public class ExperimentScriptTargetDtoValidator : AbstractValidator<ExperimentScriptTarget>
{
    public ExperimentScriptTargetDtoValidator()
    {
        RuleFor(x => x).NotNull();

        When(x => x != null, () =>
        {
            RuleFor(x => x.ExperimentId).NotEmpty();
            RuleFor(x => x.ExperimentCellGroupId).NotEmpty();
            RuleFor(x => x.ExperimentInitialName).NotEmpty();
            RuleFor(x => x.ExperimentCellGroupInitialName).NotEmpty();
        });
    }
}
