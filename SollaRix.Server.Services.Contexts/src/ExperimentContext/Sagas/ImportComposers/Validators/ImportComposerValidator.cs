/*
 * FluentValidation rule set for the ImportComposer command; its only rule requires File to be
 * non-empty.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers.Validators;

public class ImportComposerValidator : CommandValidator<ImportComposer>
{
    public ImportComposerValidator()
    {
        // NotEmpty fails on null, empty or default values. The error code joins Name and the
        // literal 1, giving Name_1.
        _ = RuleFor(item => item.File).NotEmpty().WithName("ImportElcFileName")
            .WithErrorCode($"{Name}_{1}")
            .WithMessage("Selected file is empty.");
    }
}
